using UnityEngine.Events;

/// <summary>
/// The menu button runs the given action and hides the window; the close button resumes.
/// </summary>
public class PauseMenu : WindowBasic
{
    public ButtonBase m_menuButton;

    private UnityAction m_onGoToMenu;

    public void Initialize(UnityAction onGoToMenu)
    {
        m_onGoToMenu = onGoToMenu;
        m_menuButton.Initialize(OnMenuPressed);
    }

    private void OnMenuPressed()
    {
        m_onGoToMenu();
        Hide();
    }
}
