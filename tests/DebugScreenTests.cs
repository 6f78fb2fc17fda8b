/*
 * Starts the viewer until it reaches its first dialog, then loads debug scenes directly with
 * SceneManager. Each screen is checked through the GUI text that EngineHost.show dumps and through
 * the files the screens write in the run folder. The static run field keeps the last settle's run
 * folder, so a test can reach its persistent and sdcard subfolders.
 */
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The debug screens, each opened as `scene NAME` opens it once the start has settled on its dialog.</summary>
public class DebugScreenTests
{
	/// <summary>
	/// Set by each settle and read afterwards to build persistent and sdcard paths.
	/// </summary>
	public static string run;

	internal static void settle(System.Action<Core> configure = null)
	{
		run = Viewer.start(configure);
		// On failure, the message shows the level that actually loaded.
		Assert.True(Viewer.in_scene("elsator_next_dialog"), Application.loadedLevelName);
	}

	/// <summary>Loads the scene; before is run once its objects are built and before their Start.</summary>
	static void open(string scene, System.Action before = null)
	{
		SceneManager.LoadScene(scene);
		Assert.True(Viewer.until(() => Application.loadedLevelName == scene));
		// before runs once the loaded level is seen and before the two frames that follow, so
		// fields it sets are in place when the screen starts.
		before?.Invoke();
		Viewer.frames(2);
	}

	/// <summary>
	/// Returns the text after "GUI: " in the dump, or an empty string when the dump has no such
	/// line.
	/// </summary>
	static string gui() => Regex.Match(EngineHost.show(), "GUI: (.*)").Groups[1].Value;

	[Fact]
	public void gui_screens_encrypt_save_and_browse_folders()
	{
		settle();
		open("encrypt_test");
		Viewer.press("Generate: test");
		Viewer.press("Generate: deviceUniqueIdentifier");
		// Both values must appear as quoted base64: the first is 22 characters plus "==", the
		// length base64 gives 16 bytes, and the second is at least 24 characters.
		Match m = Regex.Match(gui(), "^\\[Generate: test\\] \"([A-Za-z0-9+/]{22}==)\" \\[Generate: deviceUniqueIdentifier\\] \"([A-Za-z0-9+/=]{24,})\"$");
		Assert.True(m.Success, gui());
		Assert.NotEqual(m.Groups[1].Value, m.Groups[2].Value);

		open("file_io_test");
		Viewer.press("Save");
		Assert.Equal("[Save] \"hi:)\"", gui());
		// Save writes tmp.txt into the persistent folder.
		Assert.Equal("hi:)", File.ReadAllText(Path.Combine(run, "persistent", "tmp.txt")));

		string sdcard = Path.Combine(run, "sdcard");
		Directory.CreateDirectory(Path.Combine(sdcard, "Movies", "trip"));
		// The dot folder and the empty .mp4 inside Movies test the listing: the root shows only
		// Movies and b.txt, and Movies shows its folder before its file.
		Directory.CreateDirectory(Path.Combine(sdcard, ".hidden"));
		File.WriteAllText(Path.Combine(sdcard, "b.txt"), "");
		File.WriteAllText(Path.Combine(sdcard, "Movies", "a.mp4"), "");
		open("file_finder_example");
		Assert.Equal("[Movies] [b.txt]", gui());
		Viewer.press("Movies");
		Viewer.frames(1);
		Assert.Equal("[trip] [a.mp4]", gui());
	}

	[Fact]
	public void video_screens_play_their_path_and_the_timed_one_removes_itself()
	{
		settle();
		string clip = Viewer.base_url + "/content/videos/Sm4mPle0XyCl1pVideo3_clip.mp4";
		// The path is set before the screen starts, so it plays the clip, and the sphere's texture
		// takes the clip's file name.
		open("AVProVideoTest", () => Viewer.find<AVProVideoTest>("AVProVideoTest").path = clip);
		Renderer sphere = Viewer.find<Renderer>("sphere");
		Assert.True(Viewer.until(() => sphere.material.mainTexture != null));
		Assert.Equal("Sm4mPle0XyCl1pVideo3_clip.mp4", sphere.material.mainTexture.name);
		Assert.NotNull(sphere.GetComponent<RenderHeads.Media.AVProVideo.MediaPlayer>());

		open("EasyMovieTexturePlayAndRemove", () => {
			var player = Viewer.find<EasyMovieTexturePlayAndRemove>("screen");
			player.path = clip;
			// A 1500 ms timeout makes the screen remove itself well within the 5000 ms wait below.
			player.timeout = 1500;
		});
		Renderer screen = Viewer.find<Renderer>("screen");
		// The screen's x scale is checked at 1920/1080 (about 1.778) to three decimals, before any
		// frame arrives.
		Assert.Equal(1920f / 1080f, screen.transform.localScale.x, 3);
		Assert.True(Viewer.until(() => screen.material.mainTexture != null));
		Assert.NotNull(GameObject.Find("screen"));
		Assert.True(Viewer.until(() => GameObject.Find("screen") == null, 5000));
	}

	[Fact]
	public void apply_theme_takes_core_colours_and_falls_back_for_missing_keys()
	{
		// Only main is set, so the image takes red while the text falls back to black and Arial
		// for its missing key.
		settle(core => core.colors["main"] = new Color(1, 0, 0, 1));
		open("ApplyTheme");
		Assert.Equal(new Color(1, 0, 0, 1), Viewer.find<Image>("image").color);
		Text text = Viewer.find<Text>("text");
		Assert.Equal(Color.black, text.color);
		Assert.Equal("Arial", text.font.name);
	}
}
