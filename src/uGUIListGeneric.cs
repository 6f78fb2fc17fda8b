/*
 * Lays out item_prefab copies in a grid inside the child named Contents and links each copy to its
 * data object. add_child places the item from the running count and attaches an InstanceHolder
 * with fill_ui, so its UI fills from the object. It also gives direct children named on_* holders.
 * Update checks each frame how far Contents has scrolled to set all_displayed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;

public class uGUIListGeneric : MonoBehaviour {
	public bool vertical = true;
	public int num_x = 1;
	public float width = 600;
	public float offset = 46;
	private GameObject contents;
	public GameObject item_prefab;
	public bool debug = false;
	private float y;
	private float x;
	private int count;
	private List<object> instances = new List<object>();
	private bool all_displayed = false;
	public void Start() {
		if(debug) {
			debug_add_dummies();	
		}
	}
	public void Update() {
		check_all_displayed();
	}
    /// <summary>
    /// Resets the layout state but leaves the children; clear_children pairs it with destroying
    /// them.
    /// </summary>
    private void init() {
    	y = 0;
    	count = 0;
    	instances.Clear();
    }
	private void update_contents() {
		if(contents == null) {
			contents = transform.Find("Contents").gameObject;
		}
	}
	public void clear_children() {
		update_contents();
		init();
		foreach(Transform c in contents.transform) {
			GameObject.Destroy(c.gameObject);
		}
	}
	public void add_child(object instance) {
		instances.Add(instance);
		update_contents();
		var instance2 = GameObject.Instantiate(item_prefab) as GameObject;
		calc_position(instance2);
		instance2.transform.parent = contents.transform;
		instance2.transform.localScale = Vector3.one;
		// Horizontal lists swap axes: rows advance along x by width, and columns along y.
		if(vertical) {
			instance2.transform.localPosition = new Vector3(x, -y, 0);
		}
		else {
			instance2.transform.localPosition = new Vector3(y, x, 0);
		}
		foreach(Transform c in instance2.transform) {
			if(c.name.StartsWith("on_")) {
				var instance_holder = c.gameObject.AddComponent<InstanceHolder>();
				instance_holder.instance = instance;
			}
		}
		update_contents_height();
		count++;		
		var holder = instance2.gameObject.AddComponent<InstanceHolder>();
		holder.instance = instance;
		holder.fill_ui = true;
	}
	public bool contains_child(object instance) {
		return instances.Contains(instance);
	}
	public void calc_position(GameObject instance) {
		var rt = instance.GetComponent<RectTransform>();
		x = (count % num_x) * width;
		if(vertical) {
			// Vertical with num_x = 1 and offset 46, the third item (count 2) gets y = 92, is
			// drawn at -92, and Contents becomes 138 tall.
			y = (count / num_x) * offset;			
		}
		else {
			y = (count / num_x) * width;			
		}
	}
	private void update_contents_height() {
		var rt = contents.GetComponent<RectTransform>();
		if(vertical) {
			rt.sizeDelta = new Vector2(width, y + offset);			
		}
		else {
			rt.sizeDelta = new Vector2(width + y, offset);			
		}
	}
	// it has been displayed downword
	public bool is_all_displayed() {
		return all_displayed;
	}
	public void check_all_displayed() {
		update_contents();
		// True once Contents has moved to within 300 units of the last row's offset. With y = 920,
		// a position of 700 passes the 620 threshold.
		if(contents.transform.localPosition.y > y - 300) {
			all_displayed = true;
		}
		else {
			all_displayed = false;
		}
	}
	// debug
	private void debug_add_dummies() {
		if(contents == null) {
			contents = transform.Find("Contents").gameObject;
		}
		clear_children();
		for(int i = 0; i < 10; ++i) {
			add_child(i.ToString());		
		}
	}
}
