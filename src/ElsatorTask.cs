/*
 * Task record. get_task returns the first DataManager task, or null when the list is null or
 * empty.
 */
using System.Linq;

using Parse;

public class ElsatorTask
{
    public string _id = string.Empty;
    public string hash = string.Empty;

    public string user = string.Empty;
    public string project = string.Empty;
    public string package_hash = string.Empty;

    public static ElsatorTask get_task()
    {
        if (DataManager.get_instance().tasks != null)
        {
            return DataManager.get_instance().tasks.FirstOrDefault();
        }
        return null;
    }
}
