/*
 * Lays out item_prefab instances in a grid of num_row columns under contents, resizing contents to
 * cover the rows used.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageList : MonoBehaviour {
	public GameObject contents = null;
	public GameObject item_prefab;
	private float y;
	private float x;
	private float offset;
	private int count;
	private float width = 600;
	private int num_row = 5;
	public void Start() {
		init();
		clear_children();
		debug_add_dummies();
	}
    private void init() {
    	// Cells are square: 600 / 5 gives 120 units per step in both directions.
    	offset = width / num_row;
    }	
	private void clear_children() {
		foreach(Transform c in contents.transform) {
			GameObject.Destroy(c.gameObject);
		}
	}
	public void add_child(string path) {
		var instance = GameObject.Instantiate(item_prefab) as GameObject;
		// Position comes from count before it is incremented, so the first item gets cell 0.
		calc_position(instance);
		instance.name = "on_image_list_item";
		instance.transform.parent = this.contents.transform;
		instance.transform.localScale = Vector3.one;
		instance.transform.localPosition = new Vector3(x, -y, 0);
		update_contents_height();
		count++;		
	}
	public void calc_position(GameObject instance) {
		var rt = instance.GetComponent<RectTransform>();
		// For count 7, column 7 % 5 = 2 gives x = 240 and row 7 / 5 = 1 gives y = 120.
		x = (count % num_row) * offset;
		y = count / num_row * offset;
		Debug.Log(count);
	}
	private void update_contents_height() {
		var rt = contents.GetComponent<RectTransform>();
		rt.sizeDelta = new Vector2(width, y + offset);
	}
	private void debug_add_dummies() {
		clear_children();
		for(int i = 0; i < 10; ++i) {
			add_child(i.ToString());		
		}
	}
}
