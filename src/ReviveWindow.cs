/*
 * Two-button revive prompt that stores the caller's reload and watch callbacks.
 */
using UnityEngine;

public class ReviveWindow : WindowBasic
{
    public ButtonBase m_yesWatchPressed;
    public ButtonBase m_reloadPressed;

    private UnityEngine.Events.UnityAction m_reloadDelegate;
    private UnityEngine.Events.UnityAction m_watchDelegate;

    public void Initialize(UnityEngine.Events.UnityAction onReloadPressed, UnityEngine.Events.UnityAction onWatchPressed)
    {
        m_reloadDelegate = onReloadPressed;
        m_watchDelegate = onWatchPressed;
        m_yesWatchPressed.Initialize(OnWatchPressed);
        m_reloadPressed.Initialize(OnReloadPressed);
    }

    private void OnReloadPressed()
    {
        // Each handler runs its stored callback before hiding. Initialize must run first, because
        // the callbacks are invoked without a null check.
        m_reloadDelegate();
        Hide();
    }

    private void OnWatchPressed()
    {
        m_watchDelegate();
        Hide();
    }
}
