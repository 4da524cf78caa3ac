/*
 * Hides the HUD object it holds and opens a new packages menu copy through the window manager
 * singleton.
 */
using UnityEngine;

public class GameController : Singleton<GameController>
{
    public GameObject m_gameHUD;

    public void GoToPackagesMenu()
    {
        m_gameHUD.SetActive(false);
        var windowManager = Singleton<WindowManager>.Instance;
        windowManager.CreateAndShow(windowManager.m_packagesMenuPrefab);
    }
}
