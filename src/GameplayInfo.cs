using UnityEngine.Events;
using UnityEngine.Purchasing;

public class GameplayInfo : Singleton<GameplayInfo>
{
    public PlayerSave m_save = new PlayerSave();
    public GameParameters m_gameParams;

    private float m_fShieldProc;
    private UnityAction<float> m_onShieldChanged;
    private UnityAction<bool> m_onSubscriptionBought;

    /// <summary>
    /// Takes nCoins off the save, or returns false and changes nothing when there are too few.
    /// </summary>
    public bool DecrementCoins(uint nCoins)
    {
        if(m_save.m_nAvailableCoins < nCoins)
        {
            return false;
        }
        m_save.m_nAvailableCoins -= nCoins;
        return true;
    }

    public void OnChangeCurrentSkin(int nID)
    {
        if(m_gameParams.m_customizableElements[nID].m_eType == eCustomizableType.eTheme)
        {
            m_save.m_nCurrentTheme = nID;
        }
        else
        {
            m_save.m_nCurrentCustomizableEl = nID;
        }
    }

    public void RegisterOnSubscriptionBought(UnityAction<bool> callback)
    {
        m_onSubscriptionBought += callback;
    }

    public void UnRegisterOnSubscriptionBought(UnityAction<bool> callback)
    {
        m_onSubscriptionBought -= callback;
    }

    /// <summary>
    /// The VIP window's purchase: every VIP-reserved element is unlocked.
    /// </summary>
    public void OnSubscriptionPurchased(Product product)
    {
        foreach(var element in m_gameParams.m_customizableElements)
        {
            if(element.m_bIsReservedForVIPBundle)
            {
                m_save.SetCustomizableElementUnlocked(element.m_nID);
            }
        }
        m_onSubscriptionBought?.Invoke(true);
    }

    public bool IsShieldActive()
    {
        return m_fShieldProc > 0;
    }

    /// <summary>
    /// Called by the game with the share of shield left, 0 when it is gone.
    /// </summary>
    public void SetShieldProc(float fProc)
    {
        m_fShieldProc = fProc;
        m_onShieldChanged?.Invoke(fProc);
    }

    public void RegisterShieldChanged(UnityAction<float> callback)
    {
        m_onShieldChanged += callback;
    }

    public void UnRegisterShieldChanged(UnityAction<float> callback)
    {
        m_onShieldChanged -= callback;
    }

    public int GetDisplayCurrentLevelNo()
    {
        return m_save.m_nCurrentLevel + 1;
    }
}
