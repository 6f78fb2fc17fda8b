/// <summary>
/// Has no fields or methods beyond an empty parameterless constructor.
/// </summary>
public class ElsatorLocationLevel
{
	public ElsatorLocationLevel()
	{

	}
}
