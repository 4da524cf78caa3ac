/*
 * Shows a coin count as text and hands the press action to its button; each Initialize replaces
 * both.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class HUDCoins : MonoBehaviour
{
    public Text m_coinsText;
    public ButtonBase m_button;

    public void Initialize(uint nCoins, UnityAction onPressed)
    {
        m_coinsText.text = nCoins.ToString();
        m_button.Initialize(onPressed);
    }
}
