using Parse;

/// <summary>
/// The Parse backend client; screens send the viewer to the init scene until it is initialised.
/// </summary>
public class ParseUtils
{
	protected static ParseUtils instance = null;
	private bool initialized = false;

	private ParseUtils() {}

	public static ParseUtils get_instance()
	{
		if (instance == null) {
			instance = new ParseUtils();
		}
		return instance;
	}

	public bool is_initailzed()
	{
		return initialized;
	}

	public void init()
	{
		ParseClient.Initialize(new ParseClient.Configuration {
			ApplicationId = Core.get_instance().parse_application_id,
			Server = Core.get_instance().parse_server_url
		});
		initialized = true;
	}
}
