/*
 * Starts in editor mode and loads the cinema with no active media, so the QR object is shown.
 * Codes without exactly three colon-separated parts leave it in place. A three-part code posts its
 * user, key and project to /api/bundle/get_latest, loads the data and links the first media.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class EditorModeTests
{
	[Fact]
	public void editor_mode_shows_the_qr_object_and_a_scanned_code_loads_the_project_and_links_its_first_media()
	{
		Viewer.start(core => core.editor_mode = true);
		Assert.True(Viewer.in_scene("elsator_next_dialog"));
		SceneManager.LoadScene("cinema_1");
		Assert.True(Viewer.in_scene("cinema_1"));
		Assert.Null(ElsatorMedia.active_media);
		Assert.NotNull(GameObject.Find("qrcode"));

		// One, two and four parts are all rejected.
		foreach (string bad in new[] { "alice", "alice:key123", "alice:key123:sample_bundle:x" })
			EngineHost.send("cinema_1", "on_qrcode_changed", bad);
		Viewer.frames(5);
		Assert.NotNull(GameObject.Find("qrcode"));

		EngineHost.send("cinema_1", "on_qrcode_changed", "alice:key123:sample_bundle");
		Assert.Null(GameObject.Find("qrcode"));
		Assert.True(Viewer.until(() => GameObject.Find("FocusButtonElsatorLink(Clone)") != null), "no link");
		var latest = Assert.Single(Viewer.received("/api/bundle/get_latest"));
		// The three parts are sent in the form body as project_id, username and apikey.
		Assert.Equal("project_id=sample_bundle&username=alice&apikey=key123", latest.body);
		Assert.True(DataManager.get_instance().initialized);
		Assert.Equal("Lobby", GameObject.Find("FocusButtonElsatorLink(Clone)/Label").GetComponent<Text>().text);
	}
}
