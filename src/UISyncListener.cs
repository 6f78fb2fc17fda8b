/*
 * Binds a UI element named cf_<path> to the value EvalUtils holds at that path. At Start the value
 * is copied into the UI and the listener joins a static list shared by all listeners. When the UI
 * changes, on_sync_from_ui writes the new value back, refreshes every other listener from
 * EvalUtils and raises on_propergate. Objects without the prefix stay inert.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using System.Collections.Generic;

/*
	UpdateListener.cs では <body> を取得し on update で sync していた、UIListenerの逆の動き
	これはUIのEventListenerからのイベント、 UpdateListenerで取得したbodyを保持し、UIのeventからトリガして伝播する
*/
public class UISyncListener : MonoBehaviour {
	private bool valid = false;
	private string body = string.Empty;
	private Text text;
	private RawImage rawimage;
	private Toggle toggle;
	private InputField inputfield;
	private Slider slider;
	private static List<UISyncListener> active_listeners = new List<UISyncListener>();
	void Start() {
		init_ui();
		init();
		on_sync_to_value();
		if(valid) {
			active_listeners.Add(this);
		}
	}
	void OnDestroy() {
		if(valid) {
			active_listeners.Remove(this);
		}
	}
	private void on_sync_to_value() {
		if(!valid) {
			return;
		}
		var value = EvalUtils.get(body);
		if(value != null){
			set_to_ui(value);
		}
	}
    public void on_sync_from_ui() {
    	if(!valid) {
    		return;
    	}
    	set_from_ui();
	}
    // UpdateListener と同じ
    private void init() {
    	// A name such as cf_player.score yields the path player.score.
    	if(gameObject.name.StartsWith("cf_")) {
    		body = gameObject.name.Replace("cf_", string.Empty);
    		valid = true;
    	}
    }
    private void init_ui() {
    	text = GetComponent<Text>();
    	rawimage = GetComponent<RawImage>();
    	toggle = GetComponent<Toggle>();
    	inputfield = GetComponent<InputField>();
    	slider = GetComponent<Slider>();
	}
    // set_to_ui と set_from_ui だけが対となる関数
    private void set_to_ui(object value) {
    	string str = string.Empty;
		// Floats show two decimals, so 0.5f becomes 0.50.
		if(value.GetType().Name == "Single") {
			str = ((float)value).ToString("0.00");
		}
		else {
			str = value.ToString();
		}
        if(text != null) {
			text.text = str;
        }
		if(rawimage != null) {
			if(str.Contains("://")) {
				rawimage.load_from_url(str);
			}
			else {
				rawimage.texture = Resources.Load(value.ToString()) as Texture2D;
			}
        }
    	// Toggles need a boxed bool and sliders a boxed float; other types throw at the cast.
    	if(toggle != null) {
			toggle.isOn = (bool)value;
        }
    	if(inputfield != null) {
			inputfield.text = str;
        }
    	if(slider != null) {
			slider.value = (float)value;
        }
    }
    private void set_from_ui() {
    	// Text and RawImage are display only; only the toggle, input field and slider write back.
    	if(toggle != null) {
    		EvalUtils.set(body, toggle.isOn);
    	}
    	if(inputfield != null) {
    		EvalUtils.set(body, inputfield.text);
    	}
    	if(slider != null) {
    		EvalUtils.set(body, slider.value);
    	}
    	propergate();
    }
    private void propergate() {
    	foreach(var instance in active_listeners) {
    		// The sender is skipped because its UI already holds the value.
    		if(instance != this) {
    			instance.on_sync_to_value();
    		}
    	}
    	EventManager.get_instance().execute("on_propergate", null);
    }
    public static void refill() {
    	// Every listener writes its UI value and propagates, so each push also refreshes all the
    	// others.
    	foreach(var instance in active_listeners) {
    		instance.set_from_ui();
    	}
    }
}
