/// <summary>
/// Empty class with no fields or methods.
/// </summary>
public class ElsatorProject
{
}
