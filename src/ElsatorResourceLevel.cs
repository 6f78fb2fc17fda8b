/// <summary>
/// Has no fields or methods beyond an empty parameterless constructor.
/// </summary>
public class ElsatorResourceLevel
{
	public ElsatorResourceLevel()
	{

	}
}
