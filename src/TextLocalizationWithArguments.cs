/// <summary>
/// The key's text with {0} replaced by m_value.
/// </summary>
public class TextLocalizationWithArguments : TextLocalization
{
    public string m_value;

    protected override string Format(string text)
    {
        return text.Replace("{0}", m_value);
    }
}
