using UnityEngine;

/// <summary>
/// Shows the level number until the game starts.
/// </summary>
public class HUDLevel : MonoBehaviour
{
    public TextLocalizationWithArguments m_levelText;

    public void Initialize(int nLevelNo)
    {
        gameObject.SetActive(true);
        m_levelText.m_value = nLevelNo.ToString();
        m_levelText.UpdateLocalizedText();
    }

    public void OnGameStarted()
    {
        gameObject.SetActive(false);
    }
}
