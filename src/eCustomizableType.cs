/// <summary>
/// The two kinds of customizable element: skins as 0 and themes as 1.
/// </summary>
public enum eCustomizableType
{
    eSkin = 0,
    eTheme = 1
}
