/*
 * Runs one stored action on each click; Initialize replaces any earlier action, and a click before
 * any Initialize does nothing.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class ButtonBase : MonoBehaviour, IPointerClickHandler
{
    protected UnityAction m_onClick;

    public void Initialize(UnityAction onClick)
    {
        m_onClick = onClick;
    }

    public virtual void OnPointerClick(PointerEventData eventData)
    {
        if(m_onClick != null)
        {
            m_onClick();
        }
    }
}
