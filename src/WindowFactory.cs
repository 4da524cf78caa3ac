/*
 * Opens the VIP, coin-shop and pause windows as new copies of the prefabs held by the window
 * manager singleton.
 */
using UnityEngine.Events;

public static class WindowFactory
{
    public static void CreateAndShowVIPWindow()
    {
        var windowManager = Singleton<WindowManager>.Instance;
        var window = windowManager.CreateAndShow(windowManager.m_vipWindowPrefab);
        // Each VIP window copy gets its own listener, so a purchase made there unlocks the
        // VIP-reserved elements through GameplayInfo.
        window.GetComponentInChildren<IGIAPButton>().onPurchaseComplete.AddListener(Singleton<GameplayInfo>.Instance.OnSubscriptionPurchased);
    }

    public static void CreateAndShowShopPage()
    {
        var windowManager = Singleton<WindowManager>.Instance;
        windowManager.CreateAndShow(windowManager.m_shopPagePrefab);
    }

    public static void CreateAndShowPauseMenu(UnityAction onGoToMenu)
    {
        var windowManager = Singleton<WindowManager>.Instance;
        windowManager.CreateAndShow(windowManager.m_pauseMenuPrefab).Initialize(onGoToMenu);
    }
}
