/*
 * Serializable player progress: coins, current skin, theme and level, and the unlocked IDs, which
 * SetCustomizableElementUnlocked keeps free of duplicates.
 */
using System.Collections.Generic;

[System.Serializable]
public class PlayerSave
{
    public uint m_nAvailableCoins;
    public int m_nCurrentCustomizableEl;
    public int m_nCurrentTheme;
    public int m_nCurrentLevel;
    public List<int> m_unlockedIDs = new List<int>();

    public void SetCustomizableElementUnlocked(int nID)
    {
        if(!m_unlockedIDs.Contains(nID))
        {
            m_unlockedIDs.Add(nID);
        }
    }

    public bool IsCustomizableElementUnlocked(int nID)
    {
        return m_unlockedIDs.Contains(nID);
    }
}
