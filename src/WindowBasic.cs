/*
 * Show activates the window and wires its optional close button to Hide; Hide destroys the
 * window's object instead of deactivating it.
 */
using UnityEngine;

public class WindowBasic : MonoBehaviour
{
    /// <summary>
    /// Optional; it hides the window.
    /// </summary>
    public ButtonBase m_closeButton;

    public void Show()
    {
        if(m_closeButton != null)
        {
            m_closeButton.Initialize(Hide);
        }
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        Destroy(gameObject);
    }
}
