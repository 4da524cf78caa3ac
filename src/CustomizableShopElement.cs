/*
 * Serializable description of one shop item: ID, icon and glow sprites, price, type, bundle
 * reservations and further per-item flags.
 */
using UnityEngine;

[System.Serializable]
public class CustomizableShopElement
{
    public int m_nID;
    public Sprite m_shopElementIcon;
    public Sprite m_shopElementGlow;
    public int m_nPrice;
    public eCustomizableType m_eType;
    public bool m_bIsReservedForVIPBundle;
    public bool m_bIsReservedForPrometheusBundle;
    public bool m_bIsDefault;
    public bool m_bHasInGameRotation;
    public eFireballType m_fireballType;
}
