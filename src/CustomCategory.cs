/*
 * Category heading in the shop list; it caches its own RectTransform in Awake so GetHeight reports
 * the laid-out height.
 */
using UnityEngine;

public class CustomCategory : MonoBehaviour
{
    public TextLocalization m_title;

    public RectTransform m_rectTransform;

    private void Awake() {
        
        m_rectTransform = GetComponent<RectTransform>();
    }

    public float GetHeight()
    {
        return m_rectTransform.rect.size.y;
    }
}
