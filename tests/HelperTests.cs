/*
 * Checks three helper areas: Arabic text conversion through ArabicTextUtil, timed subtitle lookup
 * through Subtitle, and the uGUIDictionary placeholder table together with UI fields bound to it.
 * HelperModel feeds the dictionary test, and HelperCard with its holder feeds the instance-binding
 * test. view builds a small UI tree from single-quoted JSON through EngineHost. The two UI tests
 * call DebugScreenTests.settle first and then run real frames through Viewer, so they rely on the
 * engine state Viewer resets between tests.
 */
using System.Collections.Generic;
using RTLService;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class HelperItem { public string title; public int n; }
public class HelperTags : List<string> { }
/// <summary>
/// Gathers the member kinds the flattening must handle: primitives, a List&lt;string&gt; subclass,
/// a list of objects, a nested object and two computed properties. The field none stays null, and
/// the expected table in the dictionary test has no key for it.
/// </summary>
public class HelperModel
{
	public string name = "Ann", none;
	public int age = 7;
	public float score = 2;
	public bool ok = true;
	public long big = 8;
	public HelperTags tags = new HelperTags { "x", "y" };
	public List<HelperItem> items = new List<HelperItem> { new HelperItem { title = "a", n = 1 }, new HelperItem { title = "b", n = 2 } };
	public HelperItem best = new HelperItem { title = "z" };
	public string greeting => "hi " + name;
	public HelperTags more => new HelperTags { "z" };
}
public class HelperCard : InstanceUI
{
	/// <summary>
	/// Each field shares its name with a child of the card built in the instance test, and its
	/// suffix matches that child's component type. caption_text carries placeholders for the
	/// dictionary to fill. other has a Text child that must keep its own text.
	/// </summary>
	public string caption_text = "{{name}} is {{age}}", icon_rawimage = "Textures/black", photo_image = "Textures/black", other = "x";
}
/// <summary>
/// get_ui_instance returns the same HelperCard on every call, so the changes the test makes to
/// holder.ui reach the bound view.
/// </summary>
public class HelperCardHolder { public HelperCard ui = new HelperCard(); public HelperCard get_ui_instance() => ui; }

/// <summary>The text, subtitle and binding helpers (jobs 1-3 of issue 11) and the rules they rest on.</summary>
public class HelperTests
{
	/// <summary>
	/// Lets the JSON in these tests use single quotes: every ' becomes " before the view is built,
	/// so a literal apostrophe cannot appear in these strings.
	/// </summary>
	static GameObject view(string json) => EngineHost.build_view(json.Replace('\'', '"'));

	[Theory]
	[InlineData("سطر 1\nسطر 2", RTL.NumberFormat.CONTEXT, false, "١ رطس\n٢ رطس\n")]
	[InlineData(null, RTL.NumberFormat.CONTEXT, false, "")]
	public void arabic_text_is_converted_line_by_line_and_empty_for_null(string text, RTL.NumberFormat format, bool ltr, string shown)
	{
		// The expected value shows each line reversed and its digit turned into an Arabic-Indic
		// digit. Every line, the last included, ends with a line end. A null text gives an empty
		// string.
		Assert.Equal(shown, ArabicTextUtil.get_text(text, format, ltr));
	}

	[Fact]
	public void subtitles_step_forward_with_time_and_sync_after_a_seek()
	{
		// Block 1 uses CRLF and two text lines, block 2 writes its start time with a dot, and
		// block 3 has no text. Traced: 1000 and 2499 show block 1, 2600 falls in the gap, 3000
		// starts block 2, and 64000 is already past it, so a start is inclusive and an end
		// exclusive.
		var sub = new Subtitle("1\r\n00:00:01,000 --> 00:00:02,500\r\nHello\r\nthere\r\n\r\n2\r\n00:00:03.000 --> 00:01:04,000\r\nSecond\r\n\r\n3\r\n01:00:00,000 --> 01:00:01,000\r\n\r\n");
		string[] seen = new string[8];
		int[] times = { 0, 1000, 2499, 2600, 2700, 3000, 64000, 65000 };
		for (int i = 0; i < times.Length; i++) seen[i] = sub.get_active_subtitle(times[i]);
		Assert.Equal(new[] { "", "Hello\nthere\n", "Hello\nthere\n", "", "", "Second\n", "", "" }, seen);
		Assert.Null(sub.active_line);
		// Once the forward walk has passed every block, sync_time re-positions at 1500 and block 1
		// is found again. A sync to 2800 lands in the gap, and a plain lookup at 3100 then steps
		// on to block 2.
		sub.sync_time(1500);
		Assert.Equal("Hello\nthere\n", sub.get_active_subtitle(1500));
		sub.sync_time(2800);
		Assert.Equal("", sub.get_active_subtitle(2800));
		Assert.Equal("Second\n", sub.get_active_subtitle(3100));
		// The last block closes at the end of the text, with no line end after it.
		Assert.Equal("Last\n", new Subtitle("1\n00:00:01,000 --> 00:00:02,000\nLast").get_active_subtitle(1500));
	}

	[Fact]
	public void dictionary_flattens_members_to_dotted_keys_and_fills_placeholders()
	{
		// The dictionary is static and shared across tests, so it is cleared first to allow an
		// exact comparison.
		uGUIDictionary.dictionary.Clear();
		uGUIDictionary.update_with_instance(new HelperModel());
		// List elements add their index (items.0.title), and nested objects add the field name.
		// best.n is 0 from the int default, and the bool shows as True. The float 2 formats as 2,
		// and the computed properties greeting and more are read too.
		var expected = new Dictionary<string, string> {
			["name"] = "Ann", ["age"] = "7", ["score"] = "2", ["ok"] = "True", ["items.0.title"] = "a", ["items.0.n"] = "1",
			["items.1.title"] = "b", ["items.1.n"] = "2", ["best.title"] = "z", ["best.n"] = "0", ["greeting"] = "hi Ann",
			["big"] = "8", ["tags.0"] = "x", ["tags.1"] = "y", ["more.0"] = "z" };
		Assert.Equal(expected, uGUIDictionary.dictionary);
		// Each known placeholder is replaced by its table value; {{missing}} has no key and stays
		// as written.
		Assert.Equal("Ann is 7, b/z hi Ann {{missing}}", uGUIDictionary.replace_text_with_dictionary("{{name}} is {{age}}, {{items.1.title}}/{{best.title}} {{greeting}} {{missing}}"));
	}

	[Fact]
	public void instance_holder_fills_named_children_and_refills_only_when_dirty()
	{
		DebugScreenTests.settle();
		uGUIDictionary.update("name", "Ann");
		uGUIDictionary.update("age", "7");
		GameObject card = view("{'name': 'card', 'children': [{'name': 'caption_text', 'components': [{'type': 'Text'}]}, {'name': 'icon_rawimage', 'components': [{'type': 'RawImage'}]}, " +
			"{'name': 'photo_image', 'components': [{'type': 'Image'}]}, {'name': 'other', 'components': [{'type': 'Text', 'text': 'keep'}]}]}");
		var holder = new HelperCardHolder();
		card.SetInstance(holder, true);
		Viewer.frames(2);
		Text caption = Viewer.find<Text>("caption_text");
		Assert.Equal("Ann is 7", caption.text);
		Assert.Equal("black", Viewer.find<RawImage>("icon_rawimage").texture.name);
		Assert.NotNull(Viewer.find<Image>("photo_image").sprite);
		Assert.Equal("keep", Viewer.find<Text>("other").text);
		Assert.False(holder.ui.is_dirty());

		// A plain assignment leaves the card clean, so the caption keeps Ann is 7.
		// SetWithDirtyCheck both assigns and marks the card, and the next frames refill the
		// caption.
		holder.ui.caption_text = "unmarked";
		Viewer.frames(2);
		Assert.Equal("Ann is 7", caption.text);
		holder.ui.caption_text = holder.ui.caption_text.SetWithDirtyCheck("marked", holder.ui);
		Viewer.frames(2);
		Assert.Equal("marked", caption.text);
		// Once its view is destroyed, the card reports dirty again.
		Object.Destroy(card);
		Viewer.frames(1);
		Assert.True(holder.ui.is_dirty());
	}

	[Fact]
	public void cf_named_controls_bind_both_ways_and_refresh_each_other()
	{
		DebugScreenTests.settle();
		Core core = Core.get_instance();
		core.dual_view = true;
		core.active_feedback_text = "start";
		core.stereo_distance = 0.5f;
		// sync builds an event entry that calls UISyncListener.on_sync_from_ui with the member
		// path. item builds a child named by that path, carrying the control plus a
		// UISyncListener.
		string sync(string member) => "[{'ref': '" + member + "', 'component': 'UISyncListener', 'method': 'on_sync_from_ui'}]";
		string item(string name, string ui, string extra = "") => "{'name': '" + name + "', 'components': [{'type': '" + ui + "'" + extra + "}, {'type': 'UISyncListener'}]}";
		string flag = "cf_Core.get_instance().dual_view", note = "cf_Core.get_instance().active_feedback_text", distance = "cf_Core.get_instance().stereo_distance";
		// Children in order: the Toggle and its Text, the InputField, the Slider and its Text, a
		// Text for the file finder path, and a Toggle named without the cf_ prefix.
		GameObject root = view("{'name': 'bind', 'children': [" + item(flag, "Toggle", ", 'onValueChanged': " + sync(flag)) + ", " + item(flag, "Text") + ", " +
			item(note, "InputField", ", 'onEndEdit': " + sync(note)) + ", " + item(distance, "Slider", ", 'onValueChanged': " + sync(distance)) + ", " +
			item(distance, "Text") + ", " + item("cf_file_finder.current_path", "Text") + ", " + item("dual_view", "Toggle") + "]}");
		Viewer.frames(2);
		Transform t(int i) => root.transform.GetChild(i);
		Assert.True(t(0).GetComponent<Toggle>().isOn);
		Assert.Equal("True", t(1).GetComponent<Text>().text);
		Assert.Equal("start", t(2).GetComponent<InputField>().text);
		Assert.Equal(0.5f, t(3).GetComponent<Slider>().value);
		// The Text sharing the float's name shows two decimals, so 0.5 reads 0.50.
		Assert.Equal("0.50", t(4).GetComponent<Text>().text);
		Assert.Equal("/sdcard/Download", t(5).GetComponent<Text>().text);
		// The toggle named dual_view has no cf_ prefix, so it stays off although core.dual_view is
		// true.
		Assert.False(t(6).GetComponent<Toggle>().isOn);

		// The press flips the toggle, the listener writes false to Core, and the Text sharing the
		// name follows within the same step.
		Viewer.press(flag);
		Assert.False(core.dual_view);
		Assert.Equal("False", t(1).GetComponent<Text>().text);
		Assert.True(EngineHost.type(note, "typed"));
		Assert.Equal("typed", core.active_feedback_text);
		// Setting the slider fires onValueChanged, so Core and the twin Text update without
		// waiting a frame.
		t(3).GetComponent<Slider>().value = 0.75f;
		Assert.Equal(0.75f, core.stereo_distance);
		Assert.Equal("0.75", t(4).GetComponent<Text>().text);
	}
}
