/// <summary>
/// Holds no data; its only member is an empty constructor.
/// </summary>
public class ElsatorPlatformLevel
{
	public ElsatorPlatformLevel()
	{

	}
}
