/*
 * Drives the intent plugin test scenes and the Intent share calls, then checks the printed volume
 * and startActivity lines in call order. Console output is redirected only after the first dialog
 * is reached and restored in finally. Only lines from the scenes and share calls are collected,
 * and the rest are dropped by prefix.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class IntentTests
{
	[Fact]
	public void intents_and_the_intent_plugin_screens_reach_android()
	{
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		try
		{
			Viewer.start();
			Assert.True(Viewer.in_scene("elsator_next_dialog"));
			Console.SetOut(output);
			SceneManager.LoadScene("IntentPluginTest");
			Assert.True(Viewer.in_scene("IntentPluginTest"));
			Viewer.press("Raise");
			Viewer.press("Raise");
			Viewer.press("Lower");
			SceneManager.LoadScene("IntentPluginTestGallery");
			Assert.True(Viewer.in_scene("IntentPluginTestGallery"));
			// Pressing the control named after the plugin's path gives the first PICK line, for
			// video.
			Viewer.press(IntentPlugin.get_instance().get_path());

			Intent.ShareText("hi");
			Intent.ShareTextTwitter("hi & #bye", "http://x.org", "tour");
			Intent.ShareTextFacebook("hi");
			Intent.ShareCapture("look");
			// The intent leaves once the capture, written in a later frame, is there.
			Assert.True(Viewer.until(() => output.ToString().Contains("STREAM")));
			// Exactly one capture PNG must exist in this run's persistent folder after
			// ShareCapture.
			Assert.Single(Directory.GetFiles(Application.persistentDataPath, "capture-*.png"));
			Intent.OpenGallery();
			Intent.OpenRate("com.example.tour");
		}
		finally { Console.SetOut(console); }

		// Trailing carriage returns are trimmed so that CRLF and LF output compare alike.
		string[] lines = output.ToString().Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.StartsWith("volume") || l.StartsWith("startActivity")).ToArray();
		const string chooser = "startActivity: chooser \"Select application\": action=android.intent.action.SEND type=";
		// In the tweet URL the text and url parameters are percent-encoded: & becomes %26, #
		// becomes %23, a space %20 and : / in the url %3A %2F.
		string[] expected = {
			"volume: 8", "volume: 9", "volume: 8",
			"startActivity: action=android.intent.action.PICK type=video/* data= component= extras={}",
			chooser + "text/plain data= component= extras={android.intent.extra.TEXT=hi}",
			"startActivity: action=android.intent.action.VIEW type= data=http://www.twitter.com/intent/tweet?url=http%3A%2F%2Fx.org&hashtags=tour&text=hi%20%26%20%23bye component= extras={}",
			chooser + "text/plain data= component=com.facebook.katana/com.facebook.composer.activity.ComposerActivity extras={android.intent.extra.TEXT=hi}",
			chooser + "image/png data= component= extras={android.intent.extra.TEXT=look, android.intent.extra.STREAM=file://" + Application.persistentDataPath + "/capture-",
			"startActivity: action=android.intent.action.PICK type=video/* data= component= extras={}",
			"startActivity: action=android.intent.action.VIEW type= data=market://details?id=com.example.tour component= extras={}",
		};
		Assert.Equal(expected.Length, lines.Length);
		// StartsWith is used because the capture line goes on past capture- with a file name that
		// changes on each run.
		for (int i = 0; i < expected.Length; i++) Assert.StartsWith(expected[i], lines[i]);
	}
}
