/*
 * Top-level bundle record holding an id, version strings and data. raw_result is static and shared
 * by every instance.
 */
using Parse;
using LitJson;

public class ElsatorBundleReader
{
    public static string raw_result = string.Empty;
    public ElsatorBundleDataReader data;
    public string _id = string.Empty;
    public string version_timestamp = string.Empty;
    public string version_viewer = string.Empty;
    public string version_app = string.Empty;
}
