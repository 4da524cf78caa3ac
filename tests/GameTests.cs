/*
 * Tests for the customization shop page and the in-game panels, driven through the shown helpers.
 * Each test gets its own GameTests instance from xUnit, so the field initializer builds a fresh
 * Game per test. Helpers find objects in the Game's shown list and turn them into text commands
 * that name the target by its index. Parallel runs are disabled because Output swaps the
 * process-wide Console writer and the store listener is a static instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test builds the example's scene and drives it with typed commands and the host's frames.
/// </summary>
public class GameTests
{
    private Game m_game = Game.Build();

    private PlayerSave Save => m_game.m_gameplayInfo.m_save;
    private float ListY => Find("List").transform.localPosition.y;

    /// <summary>
    /// Calls Host.Dump before each read, so every lookup goes through the same path as a command.
    /// </summary>
    private List<GameObject> Shown()
    {
        Host.Dump(m_game.m_shown);
        return m_game.m_shown;
    }

    /// <summary>
    /// Returns null when no shown object has the name, which is what the Assert.Null checks rely
    /// on.
    /// </summary>
    private GameObject Find(string name) => Shown().FirstOrDefault(g => g.name == name);
    private string Text(string name) => Find(name).GetComponent<Text>().text;
    /// <summary>
    /// First throws when the ID is not shown, so a missing cell fails the test instead of yielding
    /// null.
    /// </summary>
    private CustomShopElement Cell(int nID) => Shown().Select(g => g.GetComponent<CustomShopElement>()).First(c => c != null && c.m_nID == nID);
    private Color Scheme(eCustomizableShopState eState) => m_game.m_page.m_shopColorScheme[(int)eState].m_bkgColor;
    /// <summary>
    /// The target becomes its index in the shown list, e.g. "tap 12 " for the thirteenth object; an
    /// object that is not shown gives -1.
    /// </summary>
    private void Run(string command, GameObject target, string args = "") => m_game.Run(command + " " + Shown().IndexOf(target) + " " + args);

    /// <summary>
    /// Captures what one command prints, then restores the previous writer.
    /// </summary>
    private string Output(string command, GameObject target)
    {
        var writer = new StringWriter();
        var console = Console.Out;
        Console.SetOut(writer);
        Run(command, target);
        Console.SetOut(console);
        return writer.ToString();
    }

    [Fact]
    public void PageShowsThemesThenSkinsInThreeColumnsColouredByState()
    {
        Assert.Equal(new[] { "Themes", "Skins" }, Shown().Where(g => g.name == "Category").Select(g => g.GetComponent<Text>().text));
        var cells = Shown().Select(g => g.GetComponent<CustomShopElement>()).Where(c => c != null).ToList();
        // ID 2 is absent. With three per row, cells[3] (ID 4) and cells[6] (ID 7) share a column,
        // while cells[3] and cells[5] (IDs 4 and 6) share a row.
        Assert.Equal(new[] { 0, 1, 3, 4, 5, 6, 7, 8, 9, 10, 11 }, cells.Select(c => c.m_nID));
        Assert.Equal(cells[3].transform.localPosition.x, cells[6].transform.localPosition.x);
        Assert.Equal(cells[3].transform.localPosition.y, cells[5].transform.localPosition.y);
        // The next row sits lower, so y decreases down the list.
        Assert.True(cells[6].transform.localPosition.y < cells[5].transform.localPosition.y);
        Assert.Equal(Scheme(eCustomizableShopState.eSelected), Cell(4).m_background.color);
        Assert.Equal(Scheme(eCustomizableShopState.eUnlocked), Cell(5).m_background.color);
        Assert.Equal(Scheme(eCustomizableShopState.eLocked), Cell(6).m_background.color);
        Assert.Equal(Scheme(eCustomizableShopState.eLockedForBundle), Cell(7).m_background.color);
        Assert.Equal(Scheme(eCustomizableShopState.eLockedForPrometheusBundle), Cell(9).m_background.color);
        Assert.Equal("150", Cell(6).m_buyText.text);
        // A locked cell shows only its buy button.
        Assert.True(Cell(6).m_buyButton.activeSelf && !Cell(6).m_useButton.activeSelf);
        Assert.Equal("Use", Cell(5).m_useText.text);
        Assert.Equal(1980, ((RectTransform)Find("List").transform).sizeDelta.y);
    }

    [Fact]
    public void BuyingUnlocksAndSelectsOrOpensTheCoinShop()
    {
        Run("tap", Cell(6).gameObject);
        // Buying ID 6 for 150 takes the 400 starting coins down to 250.
        Assert.Equal(250u, Save.m_nAvailableCoins);
        Assert.True(Save.IsCustomizableElementUnlocked(6));
        Assert.Equal(6, Save.m_nCurrentCustomizableEl);
        Assert.Equal("Selected", Cell(6).m_useText.text);
        // Selecting 6 moves the previously selected 4 back to the unlocked colour.
        Assert.Equal(Scheme(eCustomizableShopState.eUnlocked), Cell(4).m_background.color);

        // With 250 coins, tapping ID 3 opens the coin shop and neither spends coins nor unlocks
        // it.
        Run("tap", Cell(3).gameObject);
        Assert.NotNull(Find("CoinShop"));
        Assert.Equal(250u, Save.m_nAvailableCoins);
        Assert.False(Save.IsCustomizableElementUnlocked(3));
    }

    [Fact]
    public void UsingAnUnlockedCellSelectsItButTheCurrentOneChangesNothing()
    {
        // Tapping the cell that is already selected leaves it selected.
        Run("tap", Cell(4).gameObject);
        Assert.Equal(Scheme(eCustomizableShopState.eSelected), Cell(4).m_background.color);

        Run("tap", Cell(5).gameObject);
        Assert.Equal(5, Save.m_nCurrentCustomizableEl);
        Assert.Equal(Scheme(eCustomizableShopState.eSelected), Cell(5).m_background.color);
        Assert.Equal(Scheme(eCustomizableShopState.eUnlocked), Cell(4).m_background.color);
        Assert.Equal("Use", Cell(4).m_useText.text);
    }

    [Fact]
    public void BundleCellsOpenTheVIPWindowOrTheCoinShop()
    {
        // ID 7 is a bundle cell and opens the VIP window, while ID 9 opens the coin shop, and
        // neither is unlocked by the tap.
        Run("tap", Cell(7).gameObject);
        Assert.NotNull(Find("VIPWindow"));
        Assert.Null(Find("CoinShop"));
        Run("tap", Cell(9).gameObject);
        Assert.NotNull(Find("CoinShop"));
        Assert.False(Save.IsCustomizableElementUnlocked(7) || Save.IsCustomizableElementUnlocked(9));
    }

    [Fact]
    public void ListDragsCoastsSpringsBackAndStopsOnHold()
    {
        // A drag that starts on a cell moves the list and must not buy it (checked below).
        Run("drag", Cell(6).gameObject, "80 80 80 80");
        float fReleased = ListY;
        Assert.True(fReleased > 600);
        m_game.Run("wait 2");
        // After release the list keeps coasting, but not past 1480.
        Assert.InRange(ListY, fReleased + 100, 1480);
        Assert.False(Save.IsCustomizableElementUnlocked(6));

        // Overshooting past 1480 is allowed while dragging, and a second later it has sprung back
        // to exactly 1480.
        Run("drag", Find("List"), "300 300 0");
        Assert.True(ListY > 1480);
        m_game.Run("wait 1");
        Assert.Equal(1480, ListY);

        Run("drag", Find("List"), "-80 -80 -80 -80");
        // Holding stops the coasting: the position after the hold stays unchanged through the
        // wait.
        Run("hold", Find("List"), "0.3");
        float fHeld = ListY;
        m_game.Run("wait 1");
        Assert.Equal(fHeld, ListY);
        Assert.True(fHeld > 700);

        // A list that fits its viewport springs back to its start.
        m_game.m_page.Hide();
        ((RectTransform)m_game.m_pagePrefab.m_scrollableList.transform).sizeDelta = new Vector2(1080, 2400);
        // Reopening builds the page from the resized prefab.
        m_game.OpenPage();
        Run("drag", Find("List"), "80 80");
        m_game.Run("wait 1");
        // 500 is the start position the list returns to.
        Assert.Equal(500, ListY);
    }

    [Fact]
    public void BackClosesThePageAndRunsTheBackAction()
    {
        // The back action reports itself on the console, and the page leaves the shown list.
        Assert.Contains("Back:", Output("tap", Find("Back")));
        Assert.Null(Find("CustomizationPage"));
    }

    [Fact]
    public void CoinsShowTheCountAndOpenTheCoinShop()
    {
        // Two Coins texts show 400; the last one is tapped.
        Assert.Equal(new[] { "400", "400" }, Shown().Where(g => g.name == "Coins").Select(g => g.GetComponent<Text>().text));
        Run("tap", Shown().Last(g => g.name == "Coins"));
        Assert.NotNull(Find("CoinShop"));
    }

    [Fact]
    public void PaidVIPPurchaseMakesTheVIPCellsUsable()
    {
        Run("tap", Cell(7).gameObject);
        // With m_bPaysForTests false, the stub store logs a failure and never invokes
        // onPurchaseComplete, so cell 7 stays locked.
        Run("tap", Find("Purchase"));
        Assert.Equal(Scheme(eCustomizableShopState.eLockedForBundle), Cell(7).m_background.color);

        CodelessIAPStoreListener.Instance.m_bPaysForTests = true;
        // Now the stub invokes onPurchaseComplete with the product, and the VIP cells become
        // usable.
        Run("tap", Find("Purchase"));
        Assert.Equal(Scheme(eCustomizableShopState.eUnlocked), Cell(8).m_background.color);
        Assert.Equal("Use", Cell(8).m_useText.text);
        Run("tap", Cell(8).gameObject);
        Assert.Equal(8, Save.m_nCurrentCustomizableEl);
    }

    [Fact]
    public void TopPanelShowsTheLevelPausesAndShakes()
    {
        Assert.Equal("Level 5", Text("Level"));
        // The level text is hidden during play, and the next level shows it again as "Level 6".
        m_game.Run("gamestart");
        Assert.Null(Find("Level"));
        m_game.Run("level");
        Assert.Equal("Level 6", Text("Level"));

        // A collision shakes the panel away from y 860, and within a second it settles back at
        // 860.
        m_game.Run("collision");
        m_game.Run("wait 0.1");
        Assert.NotEqual(860, Find("TopPanel").transform.localPosition.y);
        m_game.Run("wait 1");
        Assert.Equal(860, Find("TopPanel").transform.localPosition.y);

        Run("tap", Find("Pause"));
        // Menu from the pause menu closes both it and the top panel and opens the packages menu.
        Run("tap", Find("Menu"));
        Assert.NotNull(Find("PackagesMenu"));
        Assert.Null(Find("PauseMenu"));
        Assert.Null(Find("TopPanel"));
    }

    [Fact]
    public void ShieldBlinksWhileActiveAndHidesAfterACollision()
    {
        Assert.Null(Find("Shield"));
        // The shield shows while active, and its scale drops below 1 as it blinks. Setting it to 0
        // hides it.
        m_game.Run("shield 0.5");
        m_game.Run("wait 1.1");
        Assert.True(Find("Shield").transform.localScale.x < 1);
        m_game.Run("shield 0");
        Assert.Null(Find("Shield"));

        m_game.Run("shield 1");
        // After a collision the shield stays shown for about a second before hiding.
        m_game.Run("collision");
        m_game.Run("wait 1");
        Assert.NotNull(Find("Shield"));
        m_game.Run("wait 1");
        Assert.Null(Find("Shield"));
    }

    [Fact]
    public void PriceButtonShowsTheStorePriceOrZero()
    {
        Run("tap", Cell(7).gameObject);
        Assert.Equal("Buy for $4.99", Text("Purchase"));
        // Changing the prefab's product ID makes GetProduct find nothing, so the next window shows
        // a price of 0.
        Singleton<WindowManager>.Instance.m_shopPagePrefab.GetComponentInChildren<IGIAPButton>().productId = "unknown";
        Run("tap", Cell(9).gameObject);
        Assert.Equal("Buy for 0", Shown().Last(g => g.name == "Purchase").GetComponent<Text>().text);
    }

    [Fact]
    public void ReviveButtonsRunTheirActionAndClose()
    {
        m_game.Run("revive");
        // Each revive button prints its action and closes the window, so the window is reopened
        // before the second button.
        Assert.Contains("Watch:", Output("tap", Find("Watch")));
        Assert.Null(Find("ReviveWindow"));
        m_game.Run("revive");
        Assert.Contains("Reload:", Output("tap", Find("Reload")));
        Assert.Null(Find("ReviveWindow"));
    }

    [Fact]
    public void CoinsAndCurrentSkinRules()
    {
        // 401 exceeds the 400 coins, so the decrement fails and the count is unchanged.
        Assert.False(m_game.m_gameplayInfo.DecrementCoins(401));
        Assert.Equal(400u, Save.m_nAvailableCoins);
        // ID 1 goes to the theme slot and ID 5 to the customizable element slot.
        m_game.m_gameplayInfo.OnChangeCurrentSkin(1);
        m_game.m_gameplayInfo.OnChangeCurrentSkin(5);
        Assert.Equal(1, Save.m_nCurrentTheme);
        Assert.Equal(5, Save.m_nCurrentCustomizableEl);
    }

    [Fact]
    public void UnlockedWinsOverBundlesAndVIPOverPrometheus()
    {
        // These changes to the save and the parameters show only after the page is hidden and
        // opened again.
        Save.SetCustomizableElementUnlocked(7);
        m_game.m_gameplayInfo.m_gameParams.m_customizableElements[9].m_bIsReservedForVIPBundle = true;
        m_game.m_page.Hide();
        m_game.OpenPage();
        // Unlocked takes precedence over the bundle state, and the VIP flag over the Prometheus
        // bundle.
        Assert.Equal(Scheme(eCustomizableShopState.eUnlocked), Cell(7).m_background.color);
        Assert.Equal(Scheme(eCustomizableShopState.eLockedForBundle), Cell(9).m_background.color);
    }

    [Fact]
    public void SchemeWithAnEmptyTextKeepsTheUseLabel()
    {
        // Applying the locked scheme directly recolours the background but keeps the "Use" label.
        Cell(5).OnChangeColorScheme(m_game.m_page.m_shopColorScheme[(int)eCustomizableShopState.eLocked]);
        Assert.Equal("Use", Cell(5).m_useText.text);
        Assert.Equal(Scheme(eCustomizableShopState.eLocked), Cell(5).m_background.color);
    }
}
