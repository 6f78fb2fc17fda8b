/*
 * Flattens objects into a static string dictionary of dotted keys and fills UI from objects by
 * naming convention. update_with_instance walks public fields and then properties, stores ints,
 * floats, bools and strings, and recurses into nested objects and into lists by index.
 * replace_text_with_dictionary then substitutes {{key}} markers from that dictionary.
 * FillUIWithInstance sets child Text, Image and RawImage elements from an object's string fields
 * and skips objects whose dirty flag is clear. The on_* helpers read and write toggle, slider and
 * input field values.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Text.RegularExpressions;
using System.Reflection;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class uGUIDictionary {
	/// <summary>
	/// Shared by every caller. Entries are overwritten but never removed, so a key whose value
	/// becomes null or whose list empties keeps its old text.
	/// </summary>
	public static Dictionary<string, string> dictionary = new Dictionary<string, string>();
	public static void update(string key, string v) {
		dictionary[key] = v;
	}
	/// <summary>
	/// An object with score = 3 and items = ["a", "b"] at parent "" gives score -&gt; 3, items.0
	/// -&gt; a and items.1 -&gt; b.
	/// </summary>
	public static void update_with_instance(object instance, string parent = "") {
		// A plain value (number, enum, date, string), such as a list element, is stored as it is.
		if(instance is IConvertible) {
			update(parent, instance.ToString());
			return;
		}
		// fields update
		var t = instance.GetType();
		var fields = t.GetFields();	
	    foreach(var field in fields) {
			string key = field.Name;
			if(parent != string.Empty) {
				key = parent + "." + key;
			}
			var v = field.GetValue(instance);
			if(v != null) {
				// Types are matched by runtime name. Other types go to the recursive call, where
				// IConvertible values such as doubles or enums are stored by ToString and anything
				// else is walked member by member.
				if(field.FieldType.Name == "Int32") {
					update(key, ((int)v).ToString());
				}
				else if(field.FieldType.Name == "Single") {
					update(key, ((float)v).ToString());
				}
				else if(field.FieldType.Name == "Boolean") {
					update(key, ((bool)v).ToString());
				}
				else if(field.FieldType.Name == "String") {
					update(key, (string)v);
				}
				else if(field.FieldType.Name == "List`1" 
				    || (field.FieldType.BaseType != null && field.FieldType.BaseType.Name == "List`1")) {
				    update_dictionary_with_list(field.GetValue(instance), field, key);
				}
				else {
					var cv = field.GetValue(instance);
					update_with_instance(cv, key);
				}
			}
	    }
		// properties update
		var properties = t.GetProperties();
	    foreach(var property in properties) {
			string key = property.Name;
			if(parent != string.Empty) {
				key = parent + "." + key;
			}
			var v = property.GetValue(instance, null);
			if(v != null) {
				if(property.PropertyType.Name == "Int32") {
					update(key, ((int)v).ToString());
				}
				else if(property.PropertyType.Name == "Single") {
					update(key, ((float)v).ToString());
				}
				else if(property.PropertyType.Name == "Boolean") {
					update(key, ((bool)v).ToString());
				}
				else if(property.PropertyType.Name == "String") {
					update(key, (string)v);
				}
			    else if(property.PropertyType.Name == "List`1" 
			        || (property.PropertyType.BaseType != null && property.PropertyType.BaseType.Name == "List`1")) {
			        update_dictionary_with_list(v, property, key);
			    }
				else {
					var cv = v;
					update_with_instance(cv, key);
				}
			}
	    }
	}
	private static void update_dictionary_with_list(object instance, FieldInfo field, string parent) {
		var T = (field.FieldType.IsGenericType ? field.FieldType : field.FieldType.BaseType).GetGenericArguments()[0];
	    var list = (IList)instance;
	    if(list.Count == 0) {
	        return;
	    }
	    // Each element is flattened under parent.index.
	    for(int i = 0; i < list.Count; ++i) {
	        var value = list[i];
	        update_with_instance(value, parent + "." + i.ToString());
	    }	
	}
	private static void update_dictionary_with_list(object instance, PropertyInfo property, string parent) {
		var T = (property.PropertyType.IsGenericType ? property.PropertyType : property.PropertyType.BaseType).GetGenericArguments()[0];
	    var list = (IList)instance;
	    if(list.Count == 0) {
	        return;
	    }
	    for(int i = 0; i < list.Count; ++i) {
	        var value = list[i];
	        update_with_instance(value, parent + "." + i.ToString());
	    }	
	}
	public static string replace_text_with_dictionary(string text) {
	    // The lazy .*? keeps each marker to its own braces, so {{a}} and {{b}} match separately.
	    Regex r = new Regex("{{(?<key>.*?)}}");
		foreach(Match m in r.Matches(text)) {
			var key = m.Groups["key"].Value;
			// Unknown keys leave the marker in place: with dictionary["score"] = "3", "Score
			// {{score}} {{x}}" becomes "Score 3 {{x}}".
			if(dictionary.ContainsKey(key)) {
				var replace_target_key = "{{" + key + "}}";
				// Replace swaps every copy of the marker at once, so repeated markers are all
				// handled by the first match.
				text = text.Replace(replace_target_key, dictionary[key]);
			}
		}
		return text;
	}
}

public static class uGUIExtensionUtils {
	/// <summary>
	/// Only public string fields are used. A field named like icon_image drives the direct child of
	/// the same name, and its suffix chooses the component.
	/// </summary>
	private static void fill_ui_with_instance(GameObject go, object instance) {
		var t = instance.GetType();
		// fields update
		var fields = t.GetFields();	
	    foreach(var field in fields) {
	    	string key = field.Name;
			var v = field.GetValue(instance);
			if(v != null) {
				if(field.FieldType.Name == "String") {
					var value = (string)v;
					// name binding を強制する定義、_text _image _rawimage
					var t_go = go.transform.Find(key);
					if(t_go != null) {
						if(key.EndsWith("_text")) {
							var text = t_go.gameObject.GetComponent<Text>();
							if(text != null) {
								// Text values pass through the {{key}} substitution first.
								text.text = uGUIDictionary.replace_text_with_dictionary(value);
							}
						}
						else if(key.EndsWith("_image")) {
							var image = t_go.gameObject.GetComponent<Image>();
							if(image != null) {
								image.sprite = Resources.Load<Sprite>(value);
							}
						}
						else if(key.EndsWith("_rawimage")) {
							var raw_image = t_go.gameObject.GetComponent<RawImage>();
							if(raw_image != null) {
								// Values containing a scheme separator load from the network
								// through load_from_url; other values load a Texture2D from
								// Resources.
								if(value.Contains("://")) {
									raw_image.load_from_url(value);
								}
								else {
									raw_image.texture = Resources.Load(value) as Texture2D;
								}
							}
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// With both is_dirty and clear_dirty present, the object fills only when dirty and the flag is
	/// cleared before filling. Without them it fills on every call, and an InstanceHolder makes
	/// that call every frame.
	/// </summary>
	public static void FillUIWithInstance(this GameObject go, object instance) {
		var t = instance.GetType();
		var get_method = t.GetMethod("is_dirty");
		var set_method = t.GetMethod("clear_dirty");
		if(get_method != null && set_method != null) {
			bool dirty = (bool)get_method.Invoke(instance, null);
			if(dirty) {
				set_method.Invoke(instance, null);
				fill_ui_with_instance(go, instance);
			}
		}
		else {
			fill_ui_with_instance(go, instance);
		}
	}
	/// <summary>
	/// Each helper takes the GameObject that UIEventListener sends. If the component is missing,
	/// reads return true, 0 or empty, and writes do nothing.
	/// </summary>
	public static bool on_toggle(object data) {
		var go = data as GameObject;
		var ui = go.GetComponent<Toggle>();
		if(ui != null) {
			return ui.isOn;
		}
		return true;
	}
	public static void on_toggle_sync(object data, bool value) {
		var go = data as GameObject;
		var ui = go.GetComponent<Toggle>();
		if(ui != null) {
			ui.isOn = value;
		}
	}
	public static float on_slider(object data) {
		var go = data as GameObject;
		var ui = go.GetComponent<Slider>();
		if(ui != null) {
			return ui.value;
		}
		return 0.0f;
	}
	public static void on_slider_sync(object data, float value) {
		var go = data as GameObject;
		var ui = go.GetComponent<Slider>();
		if(ui != null) {
			ui.value = value;
		}
	}
	public static string on_inputfield(object data) {
		var go = data as GameObject;
		var ui = go.GetComponent<InputField>();
		if(ui != null) {
			return ui.text;
		}
		return string.Empty;
	}
	public static void on_inputfield_sync(object data, string text) {
		var go = data as GameObject;
		var ui = go.GetComponent<InputField>();
		if(ui != null) {
			ui.text = text;
		}
	}
}
