// The start: builds the scene in code, as the scene and prefab files would hold it, opens the
// customisation page and plays the engine's part for the commands typed on standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

/// <summary>
/// Holds the handles the commands need: Build fills them, Main feeds each standard-input line to
/// Run, and Run turns a command into touches, waits or game events before stepping one frame.
/// </summary>
public class Game
{
    public GameplayInfo m_gameplayInfo;
    public HUDTopPanel m_topPanel;
    /// <summary>
    /// m_page is the live copy that OpenPage creates; m_pagePrefab is the inactive template it
    /// copies.
    /// </summary>
    public CustomizableShopPage m_page;
    public CustomizableShopPage m_pagePrefab;
    public ReviveWindow m_revivePrefab;
    /// <summary>
    /// The objects listed by the last show, in printed order; tap, drag and hold address them by
    /// that index, even if the screen has changed since.
    /// </summary>
    public List<GameObject> m_shown = new List<GameObject>();

    public static void Main()
    {
        var game = Build();
        // The first listing prints the screen and fills m_shown, so the first typed indices
        // already refer to something.
        game.Run("show");
        string line;
        while((line = Console.ReadLine()) != null)
        {
            // A bad number, a missing argument or an index past the listing only prints a notice
            // and the loop goes on; any other exception ends the program.
            try
            {
                game.Run(line);
            }
            catch(Exception e) when (e is FormatException || e is ArgumentOutOfRangeException || e is IndexOutOfRangeException)
            {
                Console.WriteLine("Not understood: " + line);
            }
        }
    }

    /// <summary>
    /// Runs one typed command, then one frame.
    /// </summary>
    public void Run(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Every word after the command is parsed as an invariant-culture float, so one non-numeric
        // word fails the whole line. Indices are truncated by the later int cast, so tap 2.7 taps
        // item 2.
        var numbers = words.Skip(1).Select(w => float.Parse(w, CultureInfo.InvariantCulture)).ToArray();
        switch(words.FirstOrDefault())
        {
            // A blank line does nothing and steps no frame.
            case null:
                return;
            // Listing runs no frame, so show never changes the scene; it only rebuilds m_shown.
            case "show":
                Console.Write(Host.Dump(m_shown));
                return;
            case "tap":
                Host.Tap(m_shown[(int)numbers[0]]);
                break;
            case "drag":
                // Each DY is one frame's move; the finger lifts still moving by the last one.
                var moves = numbers[1..];
                // With drag 5 10 -4, item 5 is pressed, the finger moves 10 and then -4 over two
                // frames, and it lifts after a further -4. With drag 5 alone, moves is empty and
                // [^1] throws, which Main reports.
                float fLift = moves[^1];
                Host.Press(m_shown[(int)numbers[0]]);
                foreach(var fDY in moves)
                {
                    Host.Move(fDY);
                }
                Host.Release(fLift);
                break;
            case "hold":
                // hold releases in place without moving, and Release always sends a click, so a
                // hold also clicks.
                float fSeconds = numbers[1];
                Host.Press(m_shown[(int)numbers[0]]);
                Host.Wait(fSeconds);
                Host.Release();
                break;
            case "wait":
                // wait returns before the final Step because Host.Wait has already run its frames;
                // wait 0 runs none.
                Host.Wait(numbers[0]);
                return;
            case "shield":
                // shield takes the share of shield left, and 0 makes IsShieldActive false;
                // registered listeners hear every value.
                m_gameplayInfo.SetShieldProc(numbers[0]);
                break;
            case "collision":
                m_topPanel.OnCollisionStarted();
                m_topPanel.ShakeAnim();
                break;
            case "gamestart":
                m_topPanel.OnGameStarted();
                break;
            case "level":
                // The save's level rises first, and then the panel is told that a level started.
                m_gameplayInfo.m_save.m_nCurrentLevel ++;
                m_topPanel.OnLevelStarted();
                break;
            case "revive":
                // Each revive makes a new window copy; the two actions only print what the game
                // would do.
                Singleton<WindowManager>.Instance.CreateAndShow(m_revivePrefab).Initialize(
                    () => Console.WriteLine("Reload: the level starts again"),
                    () => Console.WriteLine("Watch: a video plays, then the player goes on"));
                break;
            default:
                // Unknown commands print the list and skip the frame step.
                Console.WriteLine("Commands: show, tap N, drag N DY..., hold N SECONDS, wait SECONDS, shield P, collision, gamestart, level, revive");
                return;
        }
        // Every command that breaks out of the switch ends with one frame, so Update, coroutines
        // and tweens react to it.
        Host.Step();
    }

    public static Game Build()
    {
        // Destroys every root object and clears coroutines, tweens and the store listener, so
        // Build can run again in one process.
        Host.Reset();
        var game = new Game();
        var prefabs = new GameObject("Prefabs");
        // Templates live under this inactive root. Their copies keep their own active flag and
        // wake on creation, while the templates never get Awake, Start or Update and never show in
        // listings.
        prefabs.SetActive(false);

        // Adding each component to this active root runs its Awake at once, which registers the
        // singletons.
        var info = new GameObject("Game");
        var parameters = info.AddComponent<GameParameters>();
        var theme = eCustomizableType.eTheme;
        var skin = eCustomizableType.eSkin;
        // Price, type, reserved for VIP, reserved for Prometheus; the ID is the position.
        var elements = new[] { (0, theme, false, false), (250, theme, false, false), (-1, theme, false, false), (900, theme, false, false),
            (0, skin, false, false), (0, skin, false, false), (150, skin, false, false), (0, skin, true, false),
            (0, skin, true, false), (0, skin, false, true), (2000, skin, false, false), (300, skin, false, false) };
        // With this table, themes have IDs 0 to 3 and skins have IDs 4 to 11; for example, ID 7 is
        // a free skin reserved for the VIP bundle.
        for(int i = 0; i < elements.Length; i ++)
        {
            var (nPrice, eType, bVIP, bPrometheus) = elements[i];
            // The icon name joins the type and the ID, as in eThemeIcon1, and listings print an
            // Image's sprite name.
            parameters.m_customizableElements.Add(new CustomizableShopElement { m_nID = i, m_nPrice = nPrice, m_eType = eType,
                m_bIsReservedForVIPBundle = bVIP, m_bIsReservedForPrometheusBundle = bPrometheus, m_shopElementIcon = new Sprite(eType + "Icon" + i, 160, 160) });
        }
        game.m_gameplayInfo = info.AddComponent<GameplayInfo>();
        game.m_gameplayInfo.m_gameParams = parameters;
        // The save starts with 400 coins, theme 0 and skin 4 in use, and level index 4, which is
        // shown as 5. Elements 0, 4 and 5 are unlocked, and all three cost 0.
        game.m_gameplayInfo.m_save = new PlayerSave { m_nAvailableCoins = 400, m_nCurrentTheme = 0, m_nCurrentCustomizableEl = 4, m_nCurrentLevel = 4, m_unlockedIDs = { 0, 4, 5 } };
        var controller = info.AddComponent<GameController>();

        // The canvas is 1080 by 1920, the Screen size that Host.Reset sets;
        // WindowManager.StaticGetMaxWidth reads this width.
        var canvas = Make("Canvas", null, 0, 0, 1080, 1920);
        var windows = canvas.AddComponent<WindowManager>();
        // Positions are offsets from the parent's centre, so y 860 puts the panel near the top
        // edge of a 1920-high canvas.
        var top = Make("TopPanel", canvas.transform, 0, 860);
        controller.m_gameHUD = top;
        var panel = game.m_topPanel = top.AddComponent<HUDTopPanel>();
        var shield = Make("Shield", top.transform, -440, 0);
        shield.AddComponent<Image>();
        panel.m_shield = shield.AddComponent<HUDShield>();
        // The level label takes an argument, so HUDLevel can put the number into the text of
        // LEVEL.
        var level = Label<TextLocalizationWithArguments>(top.transform, "Level", "LEVEL", -150, 0);
        panel.m_levelIndicator = level.gameObject.AddComponent<HUDLevel>();
        panel.m_levelIndicator.m_levelText = level.GetComponent<TextLocalizationWithArguments>();
        panel.m_coins = Coins(top.transform);
        panel.m_pauseButton = Button<ButtonBase>(top.transform, "Pause", "PAUSE", 440, 0);

        windows.m_vipWindowPrefab = Window<WindowBasic>(prefabs, "VIPWindow", "VIP_TITLE", "CLOSE");
        IAP(windows.m_vipWindowPrefab, "vip");
        windows.m_shopPagePrefab = Window<WindowBasic>(prefabs, "CoinShop", "SHOP_TITLE", "CLOSE");
        IAP(windows.m_shopPagePrefab, "coins");
        // No close key is given, so the packages menu gets no close button.
        windows.m_packagesMenuPrefab = Window<WindowBasic>(prefabs, "PackagesMenu", "PACKAGES_TITLE", null);
        var pause = windows.m_pauseMenuPrefab = Window<PauseMenu>(prefabs, "PauseMenu", "PAUSE_TITLE", "RESUME");
        pause.m_menuButton = Button<ButtonBase>(pause.transform, "Menu", "MENU", 0, 0);
        // The revive window has no close button, only its Watch and Reload buttons.
        var revive = game.m_revivePrefab = Window<ReviveWindow>(prefabs, "ReviveWindow", "REVIVE_TITLE", null);
        revive.m_yesWatchPressed = Button<ButtonBase>(revive.transform, "Watch", "WATCH", 0, 100);
        revive.m_reloadPressed = Button<ButtonBase>(revive.transform, "Reload", "RELOAD", 0, -100);

        var page = game.m_pagePrefab = Window<CustomizableShopPage>(prefabs, "CustomizationPage", "CUSTOMISE", null);
        page.m_backButton = Button<ButtonBase>(page.transform, "Back", "BACK", -440, 860);
        page.m_hudCoins = Coins(page.transform);
        page.m_gameParams = parameters;
        // The list area is centred 500 above the page centre and is 1000 high.
        page.m_scrollableList = Make("List", page.transform, 0, 500, 1080, 1000);
        page.m_fXOffset = 20;
        page.m_fYOffset = 30;
        // These are templates under Prefabs. Their order, skins then themes, matches eSkin = 0 and
        // eTheme = 1.
        page.m_shopCategory = new[] { Category(prefabs, "SKINS"), Category(prefabs, "THEMES") };
        var cell = Cell(prefabs);
        // Both element types share one cell template.
        page.m_shopElementsPrefab = new[] { cell, cell };
        // Five schemes, as many as eCustomizableShopState has values; the first has an empty label
        // key.
        page.m_shopColorScheme = new[] { Scheme("", 0.4f, 0.4f, 0.4f), Scheme("USE", 0.2f, 0.4f, 0.8f), Scheme("SELECTED", 0.2f, 0.8f, 0.2f),
            Scheme("VIP", 0.8f, 0.6f, 0.2f), Scheme("BUNDLE", 0.6f, 0.2f, 0.8f) };

        // Prices are listed under the product IDs that the VIP and coin-shop purchase buttons were
        // given above.
        CodelessIAPStoreListener.Instance.AddProduct("vip", "$4.99");
        CodelessIAPStoreListener.Instance.AddProduct("coins", "$0.99");

        panel.Initialize();
        // OpenPage runs one frame, so the page's texts are filled before the first listing.
        game.OpenPage();
        return game;
    }

    /// <summary>
    /// Opens the customisation page, as the game's other screens do.
    /// </summary>
    public void OpenPage()
    {
        // Each call makes a new copy and stores it as m_page.
        m_page = Singleton<WindowManager>.Instance.CreateAndShow(m_pagePrefab);
        // The back action only prints; the page's own code decides when to run it.
        m_page.Initialize(() => Console.WriteLine("Back: the main menu opens"));
        // This frame runs Start on the new copy, which among other things fills its localized
        // texts.
        Host.Step();
    }

    /// <summary>
    /// Creates a named object under parent, or as a root when parent is null. It is placed x, y
    /// from the parent's centre, and its width and height default to 0.
    /// </summary>
    private static GameObject Make(string name, Transform parent, float x = 0, float y = 0, float width = 0, float height = 0)
    {
        var gameObject = new GameObject(name);
        gameObject.transform.SetParent(parent);
        // The cast holds because every object gets a RectTransform as its first component.
        var rect = (RectTransform)gameObject.transform;
        rect.anchoredPosition = new Vector2(x, y);
        rect.sizeDelta = new Vector2(width, height);
        return gameObject;
    }

    /// <summary>
    /// Makes an object whose localization component T shows key, and returns its Text; the
    /// localization component is reached through GetComponent on the same object.
    /// </summary>
    private static Text Label<T>(Transform parent, string name, string key, float x, float y) where T : TextLocalization
    {
        var gameObject = Make(name, parent, x, y);
        // The Text is added after the localization component. This works because the text is only
        // filled in Start, on the next frame.
        gameObject.AddComponent<T>().m_key = key;
        return gameObject.AddComponent<Text>();
    }

    /// <summary>
    /// A button is a localized label with a ButtonBase-derived click component on the same object.
    /// </summary>
    private static T Button<T>(Transform parent, string name, string key, float x, float y) where T : ButtonBase
    {
        return Label<TextLocalization>(parent, name, key, x, y).gameObject.AddComponent<T>();
    }

    /// <summary>
    /// Keeps the counter at screen y 860 whatever the parent by subtracting the parent's own y. The
    /// result is 860 on the page, which sits at 0, and 0 on the top panel, which sits at 860.
    /// </summary>
    private static HUDCoins Coins(Transform parent)
    {
        var text = Make("Coins", parent, 250, 860 - parent.localPosition.y).AddComponent<Text>();
        var coins = text.gameObject.AddComponent<HUDCoins>();
        coins.m_coinsText = text;
        coins.m_button = text.gameObject.AddComponent<ButtonBase>();
        return coins;
    }

    /// <summary>
    /// Makes a full-screen window template under the prefabs root. It has a localized title 600
    /// above centre and, when closeKey is given, a close button 600 below.
    /// </summary>
    private static T Window<T>(GameObject prefabs, string name, string titleKey, string closeKey) where T : WindowBasic
    {
        var window = Make(name, prefabs.transform, 0, 0, 1080, 1920).AddComponent<T>();
        Label<TextLocalization>(window.transform, "Title", titleKey, 0, 600);
        if(closeKey != null)
        {
            window.m_closeButton = Button<ButtonBase>(window.transform, "Close", closeKey, 0, -600);
        }
        return window;
    }

    /// <summary>
    /// Adds a localized price label that is also the purchase button for productId; the button
    /// keeps the label as m_priceDescr.
    /// </summary>
    private static void IAP(WindowBasic window, string productId)
    {
        var text = Label<TextLocalizationWithArguments>(window.transform, "Purchase", "PRICE", 0, 0);
        var button = text.gameObject.AddComponent<IGIAPButton>();
        button.productId = productId;
        button.m_priceDescr = text.GetComponent<TextLocalizationWithArguments>();
    }

    /// <summary>
    /// Makes a full-width, 100-high category title template and stores its RectTransform and
    /// localized title on the category.
    /// </summary>
    private static CustomCategory Category(GameObject prefabs, string key)
    {
        var text = Label<TextLocalization>(prefabs.transform, "Category", key, 0, 0);
        ((RectTransform)text.transform).sizeDelta = new Vector2(1080, 100);
        var category = text.gameObject.AddComponent<CustomCategory>();
        category.m_rectTransform = (RectTransform)text.transform;
        category.m_title = text.GetComponent<TextLocalization>();
        return category;
    }

    /// <summary>
    /// Builds the cell template: a background, an outline, an icon, an edge image, and Use and Buy
    /// buttons on the same spot, 110 below centre.
    /// </summary>
    private static CustomShopElement Cell(GameObject prefabs)
    {
        var root = Make("Cell", prefabs.transform, 0, 0, 300, 300);
        var cell = root.AddComponent<CustomShopElement>();
        cell.m_background = root.AddComponent<Image>();
        cell.m_rectTransform = (RectTransform)root.transform;
        cell.m_outline = Make("Outline", root.transform).AddComponent<Image>();
        cell.m_objectIcon = Make("Icon", root.transform, 0, 30, 200, 200).AddComponent<Image>();
        cell.m_useButton = Make("Use", root.transform, 0, -110);
        cell.m_useButton.AddComponent<Image>();
        cell.m_useText = Label<TextLocalization>(cell.m_useButton.transform, "Label", "USE", 0, 0);
        cell.m_buyButton = Make("Buy", root.transform, 0, -110);
        cell.m_buyButton.AddComponent<Image>();
        cell.m_buyText = Make("Price", cell.m_buyButton.transform).AddComponent<Text>();
        cell.m_edgesEffect = new[] { Make("Edge", root.transform, 0, 150).AddComponent<Image>() };
        return cell;
    }

    private static tShopColorScheme Scheme(string text, float r, float g, float b)
    {
        // Halving each channel gives the darker shade for the outline, button and edge; for
        // example, a 0.2, 0.4, 0.8 background gives 0.1, 0.2, 0.4.
        var dark = new Color(r / 2, g / 2, b / 2);
        return new tShopColorScheme { m_outlineColor = dark, m_bkgColor = new Color(r, g, b), m_buttonColor = dark, m_textColor = Color.white, m_edgeColor = dark, m_text = text };
    }
}
