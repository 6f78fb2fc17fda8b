/*
 * Builds a vertical list of file-path rows under this GameObject from the on_file_object prefab,
 * stacking each row below the last and growing the RectTransform to fit.
 */
using UnityEngine;
using UnityEngine.UI;

public class FileList : MonoBehaviour {
	private GameObject on_file_object_original;
	private float height;
	private float offset = 80;
	private float width = 500;
	public void Start() {
		on_file_object_original = Resources.Load("Prefabs/on_file_object") as GameObject;
		clear_children();
	}
	private void clear_children() {
		foreach(Transform c in this.gameObject.transform) {
			GameObject.Destroy(c.gameObject);
		}
	}
	public void add_child(string path) {
		// height is raised before placing, so rows sit at -80, -160 and so on; after three rows
		// height is 240 and the size becomes 500 x 320.
		height += offset;
		var clone = GameObject.Instantiate(on_file_object_original) as GameObject;
		clone.name = "on_file_object";
		clone.transform.parent = this.gameObject.transform;
		clone.transform.localPosition = new Vector3(0, -height, 0);
		clone.transform.localScale = Vector3.one;
		// The prefab needs a child named Text with a Text component to show the path.
		var text_transform = clone.transform.Find("Text");
		text_transform.gameObject.GetComponent<Text>().text = path;
		update_contents_height();
	}
	private void update_contents_height() {
		var rt = this.gameObject.GetComponent<RectTransform>();
		rt.sizeDelta = new Vector2(width, height + offset);
	}
	private void debug_add_dummies() {
		height = 0;
		clear_children();
		for(int i = 0; i < 10; ++i) {
			add_child(i.ToString());		
		}
	}
}
