using UnityEngine;

/// <summary>
/// Lives on the canvas and creates the windows under it.
/// </summary>
public class WindowManager : Singleton<WindowManager>
{
    public WindowBasic m_vipWindowPrefab;
    public WindowBasic m_shopPagePrefab;
    public WindowBasic m_packagesMenuPrefab;
    public PauseMenu m_pauseMenuPrefab;

    public static float StaticGetMaxWidth()
    {
        return Singleton<WindowManager>.Instance.GetComponent<RectTransform>().sizeDelta.x;
    }

    public T CreateAndShow<T>(T prefab) where T : WindowBasic
    {
        var window = Instantiate(prefab, transform);
        window.Show();
        return window;
    }
}
