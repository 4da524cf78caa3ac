/*
 * A single item tile in the customization shop. CustomizableShopPage sets the static s_page,
 * creates the tile and calls Initialize, which fills the icon, colours and buttons and picks
 * exactly one click handler from the lock state. Select clicks are reported back to the page
 * through s_page. Buying spends coins from the save and then turns the tile into a select tile in
 * place.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomShopElement : ButtonOnPressCallParent
{
    public GameObject m_useButton;
    public GameObject m_buyButton;

    public Text m_useText;
    public Text m_buyText;

    public Image m_objectIcon;
    public Image m_objectGlow;

    public Image m_outline;
    public Image m_background;
    public Image[] m_edgesEffect;

    public RectTransform m_rectTransform;

    private int m_nPrice;
    [HideInInspector]
    public int m_nID;

    /// <summary>
    /// Shared by every tile. It must be set before Initialize, because Initialize copies it into
    /// m_parent.
    /// </summary>
    public static CustomizableShopPage s_page;

    eCustomizableType m_eShopType;

    public void Initialize(CustomizableShopElement element, bool bUnlocked, tShopColorScheme colorScheme)
    {
        m_eShopType = element.m_eType;

        m_parent = s_page;

        m_objectIcon.sprite = element.m_shopElementIcon;
        // Non-theme icons are resized to their sprite's own pixel size; theme icons keep the
        // prefab's size.
        if(element.m_eType != eCustomizableType.eTheme)
        {
            RectTransform iconTransform = m_objectIcon.GetComponent<RectTransform>();
            iconTransform.sizeDelta = new Vector2(element.m_shopElementIcon.rect.size.x, element.m_shopElementIcon.rect.size.y);
        }

        // The glow sprite is replaced only when both the image and the element's glow sprite
        // exist.
        if(m_objectGlow != null && element.m_shopElementGlow != null)
        {
            m_objectGlow.sprite = element.m_shopElementGlow;
        }
        m_nID = element.m_nID;
        m_nPrice = element.m_nPrice;


        OnChangeColorScheme(colorScheme);

        // By default, unlocked items show the use button and locked items show the buy button; the
        // reserved case below overrides this.
        m_useButton.gameObject.SetActive(bUnlocked);
        m_buyButton.gameObject.SetActive(!bUnlocked);

        if(!bUnlocked)
        {
            // A locked item reserved for a bundle still shows the use button, but a click opens
            // the VIP window or the coin shop instead of buying.
            if(element.m_bIsReservedForPrometheusBundle || element.m_bIsReservedForVIPBundle)
            {
                m_useButton.gameObject.SetActive(true);
                m_buyButton.gameObject.SetActive(false);
                if(element.m_bIsReservedForVIPBundle)
                {
                    base.Initialize(OpenVIP);
                }
                else
                {
                    base.Initialize(OpenShop);
                }
            }
            else
            {
                // Appending string.Empty turns the integer price into the label text, for example
                // 250 becomes "250".
                m_buyText.text = m_nPrice + string.Empty;
                base.Initialize(OnBuyObject);
            }
        
        }
        else
        {
            base.Initialize(OnUseObject);
        }
    }

    private void OpenVIP()
    {
        WindowFactory.CreateAndShowVIPWindow();
    }

    private void OpenShop()
    {
        WindowFactory.CreateAndShowShopPage();
    }

    public void OnChangeColorScheme(tShopColorScheme colorScheme)
    {
        m_outline.color = colorScheme.m_outlineColor;
        m_background.color = colorScheme.m_bkgColor;

        m_useButton.GetComponent<Image>().color = colorScheme.m_buttonColor;
        m_buyButton.GetComponent<Image>().color = colorScheme.m_buttonColor;

        m_buyText.color = m_useText.color = colorScheme.m_textColor;

        // Only a non-empty scheme text replaces the use-button label; otherwise the label keeps
        // its current string.
        if(colorScheme.m_text != string.Empty)
        {
            TextLocalization locale = m_useText.GetComponent<TextLocalization>();
            locale.SetString(colorScheme.m_text);
        }

        foreach(var img in m_edgesEffect)
        {
            img.color = colorScheme.m_edgeColor;
        }
    }

    /// <summary>
    /// Only the click handler changes here; which button is visible is left as it is.
    /// </summary>
    public void ChangeFromBuyToUse()
    {
        m_onClick = OnUseObject;
    }

    private void OnBuyObject()
    {
        // With too few coins the coin shop opens instead, for example 90 coins against a price of
        // 100.
        if(Singleton<GameplayInfo>.Instance.m_save.m_nAvailableCoins < (uint)m_nPrice)
        {
            OpenShop();
            return;
        }
        //Buy
        bool bResult = Singleton<GameplayInfo>.Instance.DecrementCoins((uint)m_nPrice);
        // If the decrement fails, nothing changes. On success the tile switches to its use button,
        // the save records the unlock, and the item is selected at once through OnUseObject.
        if(bResult)
        {
            m_useButton.SetActive(true);
            m_buyButton.SetActive(false);
            Singleton<GameplayInfo>.Instance.m_save.SetCustomizableElementUnlocked(m_nID);
            
            base.Initialize(OnUseObject);
            OnUseObject();
        }
    }

    private void OnUseObject()
    {
        s_page.OnElementPressed(this, m_eShopType);
    }

    public float GetHeight()
    {
        return m_rectTransform.rect.size.y;
    }

    public float GetWidth()
    {
        return m_rectTransform.rect.size.x;
    }
}
