/*
 * Builds a vertically scrolling customization shop and drives its scrolling by hand. Initialize
 * instantiates a heading and a grid of CustomShopElement tiles for each of two categories, colours
 * each tile by its lock and selection state, and records the scroll limits. Drag callbacks move
 * the list directly. A state machine in m_state continues the motion: Update glides with decaying
 * velocity after a fast release, RubberScroll tweens out-of-bounds positions back, and a held
 * pointer stops the glide. Tile presses come back through OnElementPressed, which moves the
 * selected colouring and reports the new choice.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

public class CustomizableShopPage : WindowBasic, IBeginDragHandler, IDragHandler, IEndDragHandler, IParentReceiveAllInputFirst
{
    public ButtonBase m_backButton;
    public HUDCoins m_hudCoins;

    public GameParameters m_gameParams;
    public GameObject m_scrollableList;

    public CustomCategory[] m_shopCategory = new CustomCategory[2];
    public CustomShopElement[] m_shopElementsPrefab = new CustomShopElement[2];

    public float m_fYOffset;
    public float m_fXOffset;
    /// <summary>
    /// Recomputed in Initialize from the available width; 3 is only the value before that runs.
    /// </summary>
    private int m_nElementsPerLine = 3;

    UnityEngine.Events.UnityAction m_onBackPressed;

    private Transform m_scrollTranform;
    private List<CustomShopElement> m_elements = new List<CustomShopElement>();

    /// <summary>
    /// Indexed by the integer value of eCustomizableShopState, so it must have an entry for every
    /// state Initialize assigns.
    /// </summary>
    public tShopColorScheme[] m_shopColorScheme = new tShopColorScheme[5];

    /// <summary>
    /// Update acts only in ePageWait, the gliding state; the rubber states block dragging, and
    /// eStoppedScroll lasts until the pointer is released.
    /// </summary>
    private ePageState m_state;

    /// <summary>
    /// Pointer y from the last begin-drag or drag event; each drag offset is measured from it.
    /// </summary>
    private float m_fPointerY;
    /// <summary>
    /// The lower limit is the list's starting y; the upper limit adds any content overflow.
    /// </summary>
    private float m_fMaxScrollLenght;
    private float m_fMinScrollLenght;

    /// <summary>
    /// Glide speed in pixels per second, decayed every frame in Update.
    /// </summary>
    private float m_fVelocity;
    private float m_fMoveY;
    private float m_fTimeDrag;
    private float m_fDragThreshold;

    private bool m_bPointerDown;
    private float m_fPointerDownTime;

    private void Awake() {
        // Equals 1% of the screen height, for example 10.8 px on a 1080 px screen. Smaller
        // per-event moves are ignored, and a release needs at least 75% of this value to start a
        // glide.
        m_fDragThreshold = 0.01f * Screen.height;
    }
    private void Start() 
    {
        
    }

    public void Initialize(UnityEngine.Events.UnityAction onBackPressed)
    {
        var gameplayInfo = Singleton<GameplayInfo>.Instance;
        // Paired with the unregister in OnDestroy.
        gameplayInfo.RegisterOnSubscriptionBought(OnSubscriptionBought);

        var playerSave = gameplayInfo.m_save;
        m_onBackPressed = onBackPressed;
        m_backButton.Initialize(OnBackPressed);
        m_hudCoins.Initialize(playerSave.m_nAvailableCoins, OnOpenCoinsShop);

        m_scrollTranform = m_scrollableList.GetComponent<Transform>();
        RectTransform scrollRectTransform = m_scrollableList.GetComponent<RectTransform>();
        // The list's starting y becomes the lower scroll limit.
        m_fMinScrollLenght = m_scrollTranform.localPosition.y;

        // Layout runs downward from -m_fYOffset; fStartHeight is the y of the next row to place.
        float fStartHeight = - m_fYOffset;
        // The heading height and the element width come from index 0 for both categories, while
        // the row height is re-read per category below.
        float fFirstHeight = m_shopCategory[0].GetHeight();
        float fElementHeight = m_shopElementsPrefab[0].GetHeight();
        float fElementWidth = m_shopElementsPrefab[0].GetWidth();

        Debug.Log("fElement Width " + WindowManager.StaticGetMaxWidth());

        // Columns that fit the width, with 0.1 of slack. For example, width 1080, element 300 and
        // offset 30 give 1080/360 = 3.0, so 3 columns, and a ratio of 2.95 still gives 3.
        m_nElementsPerLine = Mathf.FloorToInt(WindowManager.StaticGetMaxWidth() / (fElementWidth + 2 * m_fXOffset) + 0.1f);

        int nItemsShowed = 0;
        // Tiles read this static in their Initialize, so it must be set before any tile is
        // created.
        CustomShopElement.s_page = this;
        // Starts at the viewport height and shrinks by each row; a negative result is the content
        // overflow.
        float totalHeight = scrollRectTransform.sizeDelta.y;

        //Start from themes
        for(int i = 1; i >= 0; i --)
        {
            //Generate title
            var category = Instantiate(m_shopCategory[i], m_scrollTranform);
            // Category index 1 is laid out first, then index 0; each gets a heading at the current
            // y and then its tiles.
            category.m_rectTransform.anchoredPosition = new Vector2(0.0f, fStartHeight);   
            fElementHeight = m_shopElementsPrefab[i].GetHeight();

            fStartHeight -= fFirstHeight;
            fStartHeight -= m_fYOffset;

            int nItemsInLine = 0;

            int nCustomizableShop = i;

            // Category 1 marks the current theme as selected, and category 0 marks the current
            // customizable element.
            int nSelectedID = playerSave.m_nCurrentCustomizableEl;
            if(i == 1)
            {
                nSelectedID = playerSave.m_nCurrentTheme;
            }

            // Both categories read one shared list. The inner loop resumes where the previous
            // category stopped and breaks at the first item of another type, so the list must hold
            // all type-1 items first, then all type-0 items.
            int j = nItemsShowed;
            for(; j < m_gameParams.m_customizableElements.Count; j ++)
            {
                if((int)m_gameParams.m_customizableElements[j].m_eType != nCustomizableShop)
                {
                    break;
                }

                var element = m_gameParams.m_customizableElements[j];
                // Themes with a negative price are skipped entirely and leave no gap in the grid.
                if(element.m_eType == eCustomizableType.eTheme && element.m_nPrice < 0)
                {
                    continue;
                }

                // Column position from centre, in element widths: with 3 columns, items 0, 1 and 2
                // of a row give -1.5, -0.5 and 0.5.
                float fX = (nItemsInLine % m_nElementsPerLine) - m_nElementsPerLine * 0.5f;

                var shopEl = Instantiate(m_shopElementsPrefab[i], m_scrollTranform);
                // With width 300 and offset 30, these give x = -450 - 60 = -510, -150 - 30 = -180
                // and 150 - 30 = 120, because the (int) cast truncates -1.5 to -1 and -0.5 to 0.
                shopEl.m_rectTransform.anchoredPosition = new Vector2(fX * fElementWidth + ((int)fX - 1) * m_fXOffset, fStartHeight);
                // A locked item's state comes from its bundle reservation, with VIP checked first.
                // An unlocked item is eUnlocked, or eSelected if it matches the selected ID.
                eCustomizableShopState eState = eCustomizableShopState.eLocked;

                if(playerSave.IsCustomizableElementUnlocked(element.m_nID))
                {
                    eState = eCustomizableShopState.eUnlocked;
                    if(nSelectedID == element.m_nID)
                    {
                        eState = eCustomizableShopState.eSelected;
                    }
                }
                else if(element.m_bIsReservedForVIPBundle)
                {
                    eState = eCustomizableShopState.eLockedForBundle;
                }
                else if(element.m_bIsReservedForPrometheusBundle)
                {
                    eState = eCustomizableShopState.eLockedForPrometheusBundle;
                }

                // The colour scheme follows the state, while the unlocked flag alone decides the
                // tile's button and handler.
                shopEl.Initialize(element, playerSave.IsCustomizableElementUnlocked(element.m_nID), m_shopColorScheme[(int)eState]);
                nItemsInLine ++;

                m_elements.Add(shopEl);

                // Each full row moves the cursor down one row height plus offset; a partly filled
                // last row is closed after the loop.
                if(nItemsInLine % m_nElementsPerLine == 0)
                {
                    fStartHeight -= fElementHeight + m_fYOffset;
                    totalHeight -= fElementHeight + m_fYOffset;
                }
            }

            // The next category starts at the first item not consumed. The step below closes the
            // last row; after a full last row it adds one more row-height gap.
            nItemsShowed = j;
            fStartHeight -= fElementHeight + m_fYOffset;
            totalHeight -= fElementHeight + m_fYOffset;
        }

        // One further row height is reserved before the overflow check.
        totalHeight -= fElementHeight + m_fYOffset;
        if(totalHeight < 0)
        {
            // Grows the scroll content by the overflow, for example height 1600 with totalHeight
            // -400 becomes 2000.
            scrollRectTransform.sizeDelta = new Vector2(scrollRectTransform.sizeDelta.x, scrollRectTransform.sizeDelta.y - totalHeight);
        }

        // The upper limit is the start position plus the overflow, if any. For example, a start of 0
        // with overflow 400 gives 400.
        m_fMaxScrollLenght = m_fMinScrollLenght - Mathf.Min(totalHeight, 0);
    }

    private void OnDestroy()
    {
        // The null check keeps teardown working when the singleton is already gone.
        var gameplayInfo = Singleton<GameplayInfo>.Instance;
        if(gameplayInfo != null)
        {
            gameplayInfo.UnRegisterOnSubscriptionBought(OnSubscriptionBought);
        }
    }

    /// <summary>
    /// The bBought argument is ignored and the save is rechecked instead. Each VIP-reserved item
    /// that is now unlocked is recoloured as unlocked or selected, and its click is switched to
    /// select. The lookup uses m_nID as an index into the element list, so each ID must equal its
    /// position there.
    /// </summary>
    private void OnSubscriptionBought(bool bBought)
    {
        var save = Singleton<GameplayInfo>.Instance.m_save;
        var currentSkinID = save.m_nCurrentCustomizableEl;
        for(int i = 0; i < m_elements.Count; i ++)
        {
            var el = m_gameParams.m_customizableElements[m_elements[i].m_nID];
            if(el.m_bIsReservedForVIPBundle && save.IsCustomizableElementUnlocked(el.m_nID))
            {
                var eScheme = eCustomizableShopState.eUnlocked;
                if(currentSkinID == el.m_nID)
                {
                    eScheme = eCustomizableShopState.eSelected;
                }
                m_elements[i].OnChangeColorScheme(m_shopColorScheme[(int)eScheme]);
                m_elements[i].ChangeFromBuyToUse();
            }
        }
    }

    private void OnOpenCoinsShop()
    {
        WindowFactory.CreateAndShowShopPage();
    }

    private void OnBackPressed()
    {
        // The page hides before the caller's callback runs; the callback may be null.
        Hide();
        if(m_onBackPressed != null)
        {
            m_onBackPressed();
        }
    }

    //Event when user presses element
    public void OnElementPressed(CustomShopElement el, eCustomizableType eShopType)
    {
        // nextSkinID holds the currently selected ID for the pressed tile's type: the current
        // element, or the current theme for themes. Pressing the already selected tile does
        // nothing.
        var currentSkinID = Singleton<GameplayInfo>.Instance.m_save.m_nCurrentCustomizableEl;
        var nextSkinID = currentSkinID;

        if(eShopType == eCustomizableType.eTheme)
        {
            nextSkinID = Singleton<GameplayInfo>.Instance.m_save.m_nCurrentTheme;
        }

        if(el.m_nID == nextSkinID)
        {
            return;
        }

        // The pressed tile takes the selected colours, and the first tile holding the old selected
        // ID reverts to unlocked colours. The choice is then reported through OnChangeCurrentSkin
        // for both types.
        el.OnChangeColorScheme(m_shopColorScheme[(int)eCustomizableShopState.eSelected]);
        foreach(var element in m_elements)
        {
            if(element.m_nID == nextSkinID)
            {
                element.OnChangeColorScheme(m_shopColorScheme[(int)eCustomizableShopState.eUnlocked]);
                break;
            }
        }

        Singleton<GameplayInfo>.Instance.OnChangeCurrentSkin(el.m_nID);
    }

    #region Scrollable page delegates
    //Called from button on end drag function
    public void OnEndDrag(PointerEventData eventData)
    {
        //Do ending drag scroll page things
        switch (m_state)
        {
            // Only releases while deciding or gliding are handled; in the rubber and stopped
            // states a release is ignored here.
            case ePageState.ePageWait:
            case ePageState.ePageOnDecideDrag:
            {
                m_state = ePageState.ePageIdle;
                // Movement since the last OnDrag event, not since the drag began.
                float offset = Input.mousePosition.y - m_fPointerY;

                // Out-of-bounds positions take priority: the list tweens back to the nearer limit
                // and no glide starts.
                if(m_scrollTranform.localPosition.y > m_fMaxScrollLenght)
                {
                    StartCoroutine(RubberScroll(1));
                }
                else if(m_scrollTranform.localPosition.y < m_fMinScrollLenght)
                {
                    StartCoroutine(RubberScroll(-1));
                }
                else if(Mathf.Abs(offset) >= m_fDragThreshold * 0.75f)
                {
                    // A glide starts from the last move divided by one frame's time, blended into
                    // the running velocity with weight deltaTime × 10, about 0.17 at 60 fps. A
                    // shorter move leaves the page idle.
                    m_fTimeDrag = Time.deltaTime;
                    m_fMoveY = offset;
                    m_fVelocity = Mathf.Lerp(m_fVelocity, m_fMoveY / m_fTimeDrag, Time.deltaTime * 10);
                    m_state = ePageState.ePageWait;
                }

                break;
            }
        }
    }

    //Called from button on drag function
    public void OnDrag(PointerEventData eventData)
    {
        //Do drag scroll page things
        float dragOffset = Input.mousePosition.y - m_fPointerY;
        // The pointer is tracked even during a rubber tween, so the next offset starts from here.
        m_fPointerY = Input.mousePosition.y;

        if(m_state == ePageState.ePageRubberDown || m_state == ePageState.ePageRubberUp)
        {
            return;
        }

        // Smaller moves are dropped, and because the pointer y has already advanced they do not
        // accumulate.
        if(Mathf.Abs(dragOffset) >= m_fDragThreshold)
        {
            // Real movement resets the held-pointer timer that Update uses.
            m_fPointerDownTime = 0;
            m_fTimeDrag = Time.deltaTime;
            m_fMoveY = dragOffset;
            m_fVelocity = Mathf.Lerp(m_fVelocity, m_fMoveY / m_fTimeDrag, Time.deltaTime * 10);

            if(Mathf.Sign(dragOffset) > 0)
            {
                //Ordinary scroll
                if(m_scrollTranform.localPosition.y < m_fMaxScrollLenght)
                {
                    // Within the limit, the list follows the pointer one to one.
                    m_scrollTranform.localPosition = new Vector2(m_scrollTranform.localPosition.x, m_scrollTranform.localPosition.y+ dragOffset);
                }
                else
                {
                    // Beyond a limit, SmoothDamp pulls the move toward the limit over 0.1 s.
                    // fCurrentVelocity is local, so each event starts with fresh damping velocity.
                    float fCurrentVelocity = m_fMoveY / m_fTimeDrag;
                    m_scrollTranform.localPosition = new Vector2(m_scrollTranform.localPosition.x, Mathf.SmoothDamp(m_scrollTranform.localPosition.y+ dragOffset,
                    m_scrollTranform.localPosition.y- GetYOffset(1), ref fCurrentVelocity, 0.1f));
                }
            }
            else
            {
                //Ordinary scroll
                if(m_scrollTranform.localPosition.y > m_fMinScrollLenght)
                {
                    m_scrollTranform.localPosition = new Vector2(m_scrollTranform.localPosition.x, m_scrollTranform.localPosition.y+ dragOffset);
                }
                else
                {
                    float fCurrentVelocity = m_fMoveY / m_fTimeDrag;
                    // Mirrors the upward case, pulling toward the lower limit instead.
                    m_scrollTranform.localPosition = new Vector2(m_scrollTranform.localPosition.x, Mathf.SmoothDamp(m_scrollTranform.localPosition.y+ dragOffset, m_scrollTranform.localPosition.y- GetYOffset(-1), ref fCurrentVelocity, 0.1f));
                }
            }
        }
    }

    //Called from button on being drag function
    public void OnBeginDrag(PointerEventData eventData)
    {  
        // Only idle or gliding pages begin a new drag. Grabbing during a glide resets the velocity
        // to 1, so the new fling is measured afresh.
        m_fPointerY = Input.mousePosition.y;
        //Do beginning drag scroll page things
        switch (m_state)
        {
            case ePageState.ePageIdle:
            case ePageState.ePageWait:
            {
                m_state = ePageState.ePageOnDecideDrag;
                m_fVelocity = 1.0f;
                m_fTimeDrag = 0.0f;
                m_fMoveY = 0;
                break;
            }
        }
    }

    private float GetYOffset(int sign)
    {
        // Returns the overshoot past a limit. For sign > 0 it is the distance above the maximum,
        // never below 0; for sign < 0 it is the distance below the minimum, never above 0; for
        // sign 0 it is 0. For example, y 450 with a maximum of 400 gives 50.
        float fOffsetY = 0.0f;
        if(sign > 0)
        {
            fOffsetY = m_scrollTranform.localPosition.y - m_fMaxScrollLenght;
            if(fOffsetY < 0)
            {
                fOffsetY = 0;
            }
        }
        else if(sign < 0)
        {
            fOffsetY = m_scrollTranform.localPosition.y - m_fMinScrollLenght;
            if(fOffsetY > 0)
            {
                fOffsetY = 0;
            }
        }
        return fOffsetY;
    }

    private IEnumerator RubberScroll(int sign)
    {
        // Both directions use this one state, which makes OnDrag and Update do nothing until the
        // wait ends.
        m_state = ePageState.ePageRubberUp;

        float fOffset = GetYOffset(sign);
        // The duration scales with the overshoot's share of the screen height, for example 108 px
        // on a 1080 px screen takes 10% of LEVELS_SCROLL_DURATION.
        float fRatio = Mathf.Abs(fOffset) / Screen.height;

        m_scrollTranform.DOLocalMoveY(m_scrollTranform.localPosition.y- fOffset, IGUtils.Constants.LEVELS_SCROLL_DURATION * fRatio, false);
        yield return new WaitForSeconds(IGUtils.Constants.LEVELS_SCROLL_DURATION * fRatio);
        m_state = ePageState.ePageIdle;
    }

    private void Update() 
    {
        switch (m_state)
        {
            case ePageState.ePageWait:
            {
                // Holding the pointer for 0.25 s during a glide stops it; the stopped state lasts
                // until OnPointerUp.
                if(m_bPointerDown)
                {
                    m_fPointerDownTime += Time.deltaTime;
                    if(m_fPointerDownTime >= 0.25)
                    {
                        Debug.Log("Stopped scroll");
                        m_state = ePageState.eStoppedScroll;
                        m_fPointerDownTime = 0;
                        m_fVelocity = 0;
                        return;
                    }
                }

                // Velocity decays to 13.5% per second regardless of frame rate, for example 1000
                // becomes about 367 after 0.5 s.
                m_fVelocity *= Mathf.Pow(0.135f, Time.deltaTime);
                float offset = m_fVelocity * Time.deltaTime;
                // A step below the threshold is not applied, but the glide continues unless the
                // check below ends it.
                if(Mathf.Abs(offset) >= m_fDragThreshold)
                {
                    if(Mathf.Sign(offset) > 0)
                    {
                        //Ordinary scroll
                        if(m_scrollTranform.localPosition.y < m_fMaxScrollLenght)
                        {
                            m_scrollTranform.localPosition = new Vector2(m_scrollTranform.localPosition.x, m_scrollTranform.localPosition.y + offset);
                        }
                        else
                        {
                            // Reaching a limit mid-glide hands over to the rubber tween.
                            StartCoroutine(RubberScroll(1));
                        }
                    }
                    else
                    {
                        //Ordinary scroll
                        if(m_scrollTranform.localPosition.y > m_fMinScrollLenght)
                        {
                            m_scrollTranform.localPosition = new Vector2(m_scrollTranform.localPosition.x, m_scrollTranform.localPosition.y + offset);
                        }
                        else
                        {
                            StartCoroutine(RubberScroll(-1));
                        }
                    }
                }

                // The glide ends once the speed drops below 1 px/s or the frame's step below 5 px.
                if(Mathf.Abs(m_fVelocity) < 1 || Mathf.Abs(offset) < 5)
                {
                    m_state = ePageState.ePageIdle;
                }

                break;
            }
        }
    }
    
    #endregion

    public bool IsDragging()
    {
        // Also true during glides, rubber tweens and stopped scrolls, not only while a finger
        // drags.
        return m_state != ePageState.ePageIdle;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // Releasing the pointer ends a stopped scroll and clears all motion.
        m_bPointerDown = false;

        switch(m_state)
        {
            case ePageState.eStoppedScroll:
            {
                m_state = ePageState.ePageIdle;
                m_fMoveY = 0;
                m_fTimeDrag = 0;
                m_fVelocity = 0;
                break;
            }
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // A press matters only during a glide, where it starts the hold timer that Update checks.
        switch(m_state)
        {
            case ePageState.ePageWait:
            {
                m_bPointerDown = true;
                m_fPointerDownTime = 0;
                break;
            }
        }
    }
}
