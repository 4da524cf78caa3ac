/// <summary>
/// The states a shop element can be in, from locked through unlocked and selected to reserved for a
/// bundle.
/// </summary>
public enum eCustomizableShopState
{
    eLocked,
    eUnlocked,
    eSelected,
    eLockedForBundle,
    eLockedForPrometheusBundle
}
