/*
 * Fills the sibling Text with the string for m_key. The KEY=text table loads on first use into one
 * static dictionary for all instances; Start shows the text, SetString or UpdateLocalizedText
 * refresh it, and Format lets subclasses reshape it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the text of m_key from Resources/Localization.txt (KEY=text lines) in the Text beside it.
/// </summary>
public class TextLocalization : MonoBehaviour
{
    public string m_key;

    private static Dictionary<string, string> s_strings;

    private void Start()
    {
        UpdateLocalizedText();
    }

    public void SetString(string key)
    {
        m_key = key;
        UpdateLocalizedText();
    }

    public void UpdateLocalizedText()
    {
        if(s_strings == null)
        {
            s_strings = new Dictionary<string, string>();
            foreach(var line in Resources.Load<TextAsset>("Localization").text.Split('\n'))
            {
                // Splitting only at the first = lets a text contain = itself; lines without = are
                // skipped.
                var parts = line.Trim().Split('=', 2);
                if(parts.Length == 2)
                {
                    s_strings[parts[0]] = parts[1];
                }
            }
        }
        string text;
        // A missing key shows the key itself.
        GetComponent<Text>().text = Format(s_strings.TryGetValue(m_key, out text) ? text : m_key);
    }

    protected virtual string Format(string text)
    {
        return text;
    }
}
