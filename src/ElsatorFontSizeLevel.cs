/// <summary>
/// Empty placeholder type with only a parameterless constructor and no state.
/// </summary>
public class ElsatorFontSizeLevel
{
	public ElsatorFontSizeLevel()
	{

	}
}
