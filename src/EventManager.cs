/*
 * Dispatches named events to at most one registered action each and mirrors every event to
 * logging. execute sends a screen hit to GoogleAnalytics unless the name contains _start or is
 * on_file_object. It then runs the action registered under the name, if any, and always forwards
 * the event to LoggingManager.
 */
using System;
using System.Collections.Generic;

public class EventManager {

	protected static EventManager instance = null;

    private Dictionary<string, System.Action<object>> registered_actions = new Dictionary<string, System.Action<object>> ();

    public void execute (string event_name, Object data = null)
    {
        if (!event_name.Contains("_start") && event_name != "on_file_object") {
            GoogleAnalytics.get_instance().LogScreen(event_name);
        }
        if (registered_actions.ContainsKey(event_name))
        {
            registered_actions [event_name] ((Object)data);
        }
        LoggingManager.get_instance().execute(event_name, data);
    }

    public void add_callback (string event_name, System.Action<object> action)
    {
        // One action per name: registering the same name again replaces the previous action.
        registered_actions[event_name] = (Object data) => {
            action(data);
        };
    }

	private EventManager ()
    {
	}

	public static EventManager get_instance() {
		if (instance == null) {
			instance = new EventManager();
		}
		return instance;
	}
}
