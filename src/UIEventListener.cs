/*
 * Forwards UI callbacks to EventManager under this GameObject's name and passes the GameObject as
 * data. Start and value changes use the name plus _start or _value_change, and the other callbacks
 * use the bare name.
 */
using UnityEngine;

public class UIEventListener : MonoBehaviour {
	void Start() {
		EventManager.get_instance().execute(gameObject.name + "_start", gameObject);
	}
	public void on_click() {
		EventManager.get_instance().execute(gameObject.name, gameObject);
	}
	public void on_toggle() {
		EventManager.get_instance().execute(gameObject.name, gameObject);		
	}
	public void on_inputfield() {
		EventManager.get_instance().execute(gameObject.name, gameObject);		
	}
	public void on_inputfield_value_change() {
		EventManager.get_instance().execute(gameObject.name + "_value_change", gameObject);		
	}
}
