/// <summary>
/// Fireball kinds, with a single default value.
/// </summary>
public enum eFireballType
{
    eDefault
}
