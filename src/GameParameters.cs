using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// m_customizableElements holds the themes first, then the skins, each ID equal to its position.
/// </summary>
public class GameParameters : MonoBehaviour
{
    public List<CustomizableShopElement> m_customizableElements = new List<CustomizableShopElement>();
}
