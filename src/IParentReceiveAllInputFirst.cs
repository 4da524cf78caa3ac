/*
 * Gathers every pointer and drag handler in one interface and adds a dragging query.
 */
using UnityEngine.EventSystems;

public interface IParentReceiveAllInputFirst : IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    bool IsDragging();
}
