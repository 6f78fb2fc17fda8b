/// <summary>
/// Plain record: an active flag, a location id and a file.
/// </summary>
public class ElsatorPlacement
{
    public bool active;
    public int location_id;
    public ElsatorFile file;
}
