/*
 * Relays the press, release and three drag callbacks to m_parent with the same eventData, and lets
 * the ButtonBase click run only when m_parent.IsDragging() is false at the moment the click
 * arrives.
 */
using UnityEngine.EventSystems;

/// <summary>
/// m_parent gets every press, release and drag first, and a click is dropped while it is dragging.
/// </summary>
public class ButtonOnPressCallParent : ButtonBase, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    /// <summary>
    /// Every handler calls this with no null check, so it must be set before the first pointer
    /// event.
    /// </summary>
    public IParentReceiveAllInputFirst m_parent;

    public void OnPointerDown(PointerEventData eventData)
    {
        m_parent.OnPointerDown(eventData);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        m_parent.OnPointerUp(eventData);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        m_parent.OnBeginDrag(eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        m_parent.OnDrag(eventData);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        m_parent.OnEndDrag(eventData);
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        if(!m_parent.IsDragging())
        {
            base.OnPointerClick(eventData);
        }
    }
}
