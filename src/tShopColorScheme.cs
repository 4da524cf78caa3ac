using UnityEngine;

[System.Serializable]
public class tShopColorScheme
{
    public Color m_outlineColor;
    public Color m_bkgColor;
    public Color m_buttonColor;
    public Color m_textColor;
    public Color m_edgeColor;
    /// <summary>
    /// The key of the Use label, or empty to keep the label as it is.
    /// </summary>
    public string m_text = string.Empty;
}
