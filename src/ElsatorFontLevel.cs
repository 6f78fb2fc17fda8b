/// <summary>
/// Plain data record for one font entry; FontManager.load finds it by font_level_id and loads a
/// font by its label.
/// </summary>
public class ElsatorFontLevel
{
    public int font_level_id = 0;

    public string label = string.Empty;

    public bool dynamic = true;

    public string style = string.Empty;

    public string ttf = string.Empty;

    public ElsatorFontLevel() { }
}
