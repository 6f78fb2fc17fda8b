/*
 * Opens the feedback scene after start and checks that sending empty text does nothing. A typed
 * message swaps the send button for the loading indicator, moves to the completed scene showing
 * the same text, and is saved with one post to /parse/classes/Feedback that carries the message
 * and the _Installation class name.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class FeedbackTests
{
	[Fact]
	public void sending_feedback_saves_it_to_parse_and_echoes_it_empty_text_does_nothing()
	{
		Viewer.start();
		Assert.True(Viewer.in_scene("elsator_next_dialog"));
		SceneManager.LoadScene("elsator_feedback");
		Assert.True(Viewer.in_scene("elsator_feedback"));

		Viewer.press("on_feedback_send");
		// With empty text the send button stays and no loading indicator appears.
		Assert.NotNull(GameObject.Find("on_feedback_send"));
		Assert.Null(GameObject.Find("loading"));

		Assert.True(EngineHost.type("feedback_text", "The fountain froze"));
		Viewer.press("on_feedback_send");
		Assert.Null(GameObject.Find("on_feedback_send"));
		Assert.NotNull(GameObject.Find("loading"));

		Assert.True(Viewer.in_scene("elsator_feedback_completed"));
		Assert.Equal("The fountain froze", Viewer.find<Text>("feedback_result_text").text);
		Assert.True(Viewer.until(() => Viewer.received("/parse/classes/Feedback").Count > 0));
		var saved = Assert.Single(Viewer.received("/parse/classes/Feedback"));
		Assert.Contains("\"message\":\"The fountain froze\"", saved.body);
		Assert.Contains("\"className\":\"_Installation\"", saved.body);
	}
}
