/*
 * A folder list home screen. On start it stops music and resets settings. It then makes pressing a
 * list item focus that item's folder, and fills the list with every folder in ascending order.
 */
using System.Linq;
using UnityEngine;

public class elsator_home_list : elsator_base
{
	uGUIListGeneric list;

	public override void on_awake()
	{
		base.on_awake();
	}

	public override void on_start()
	{
		base.on_start();
		stop_music();
		Core.get_instance().reset_settings();
		init_events();
		init_ui();
	}

	void init_events()
	{
		EventManager.get_instance().add_callback("on_folder_item", (d) =>
		{
			// The pressed item's GameObject gives back the ElsatorFolder it was built from,
			// through GetInstance.
			ElsatorFolder folder = ((GameObject)d).GetInstance<ElsatorFolder>();
			folder.on_focus_button_pressed(null);
		});
	}

	void init_ui()
	{
		// The scene needs an object named folder_list with a uGUIListGeneric.
		list = GameObject.Find("folder_list").GetComponent<uGUIListGeneric>();
		update_ui();
	}

	void update_ui()
	{
		foreach(ElsatorFolder folder in DataManager.get_instance().folders.OrderBy(f => f.order))
		{
			list.add_child(folder);
		}
	}
}
