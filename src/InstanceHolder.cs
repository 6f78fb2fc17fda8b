/*
 * Attaches a data object to a GameObject and, when fill_ui is set, redraws that object's UI each
 * frame through FillUIWithInstance. If the data object has a get_ui_instance method, the UI is
 * filled from the object it returns, and only while that object's is_dirty reports true.
 * InstanceUI supplies the dirty flag. Destroying a holder sets the flag again, so any holder still
 * reading the same UI object refills.
 */
using UnityEngine;
using System.Reflection;

public class InstanceHolder : MonoBehaviour {
	public object instance = null;
	public bool fill_ui = false;
	private MethodInfo info;
	private MethodInfo is_dirty_method;
	private object ui_instance;
	private bool have_dirty_method = true;
	/// <summary>
	/// data must be a GameObject carrying an InstanceHolder whose instance is a T, otherwise the
	/// lookup or the cast throws.
	/// </summary>
	public static T get_instance_from_gameoject<T>(object data) where T : new() {
		var go = data as GameObject;
		var instance_holder = go.GetComponent<InstanceHolder>();
		return (T)instance_holder.instance;
	}
	void Start(){
		if(instance == null){
			return;
		}
		var t = instance.GetType();
		// Looked up only here, so an instance assigned after Start takes the plain fill path in
		// Update.
		info = t.GetMethod("get_ui_instance");
	}
	// Update is called once per frame
	void Update () {
		if(fill_ui && info != null){
			if(ui_instance == null){
				ui_instance = info.Invoke(instance, new object[0]);				
			}
			// The is_dirty lookup runs once, and have_dirty_method remembers a failed lookup so it
			// is not retried each frame.
			if(have_dirty_method && is_dirty_method == null){
				is_dirty_method = ui_instance.GetType().GetMethod("is_dirty");
				if(is_dirty_method == null){
					have_dirty_method = false;
				}
			}
			if(have_dirty_method){
				bool dirty = (bool)is_dirty_method.Invoke(ui_instance, null);			// 借りてる側
				if(dirty){
					gameObject.FillUIWithInstance(ui_instance);
				}
			}
			else{
				gameObject.FillUIWithInstance(ui_instance);
			}
		}
		else if(fill_ui && instance != null){
			gameObject.FillUIWithInstance(instance);
		}
	}
	void OnDestroy(){
		if(fill_ui && info != null){
			var ui_instance = info.Invoke(instance, new object[0]);				
			var t = ui_instance.GetType();
			var method = t.GetMethod("set_dirty");

			if(method != null){
				method.Invoke(ui_instance, null);
			}
		}
	}
}
// GameObject.GetInstance<T> / GameObject.SetInstance<T>
public static class InstanceHolderExtension {
	public static T GetInstance<T>(this GameObject go) where T : new() {
		return InstanceHolder.get_instance_from_gameoject<T>(go);
	}
	public static void SetInstance<T>(this GameObject go, T instance, bool fill_ui = false) where T : new() {
		// A later call sets the holder already there, which GetInstance reads.
		var instance_holder = go.GetComponent<InstanceHolder>();
		if(instance_holder == null) {
			instance_holder = go.AddComponent<InstanceHolder>();
		}
		instance_holder.instance = instance;
		instance_holder.fill_ui = fill_ui;
	}
}
// InstanceUIのみに反応するやつ
// C++ のゲッターセッターじゃなくて
// Javaみたいなゲッターセッター
public class InstanceUI {
	/// <summary>
	/// Starts dirty so the first fill always draws.
	/// </summary>
	protected bool dirty = true;
	public void set_dirty() {
		dirty = true;
	}
	public bool is_dirty() {
		return dirty;
	}
	public void clear_dirty() {
		dirty = false;		
	}
}
// stringに対してだけ対応してるよ
// intとかfloatとかにも対応する場合、SetWithDirtyCheckみたいな名前は良くないかも
public static class InstanceUIExtension {
    /// <summary>
    /// Returns filling either way, so the caller assigns the result back; the flag is raised only
    /// when the string changed.
    /// </summary>
    public static string SetWithDirtyCheck(this string current, string filling, InstanceUI ui_instance) {
        if(current != filling){
        	ui_instance.set_dirty();
        }
        return filling;
    }
}
