// Part of the Unity engine stand-in: immediate-mode GUI; nothing is drawn, labels are recorded for the host.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GUILayoutOption
	{
		internal float value;
	}

	public static class GUI
	{
		/// <summary>What the last OnGUI pass drew: (label, is a button).</summary>
		internal static List<(string text, bool button)> last = new List<(string, bool)>(), current = new List<(string, bool)>();
		internal static HashSet<string> clicked = new HashSet<string>();

		internal static void begin_pass() => current = new List<(string, bool)>();
		internal static void end_pass() { last = current; clicked.Clear(); }

		/// <summary>True once, in the pass after the host pressed a button with this label.</summary>
		internal static bool button(string text)
		{
			current.Add((text ?? "", true));
			return clicked.Remove(text ?? "");
		}
		internal static void label(string text) => current.Add((text ?? "", false));

		public static bool Button(Rect position, string text) => button(text);
		public static void Box(Rect position, string text) => label(text);
	}

	public static class GUILayout
	{
		public static bool Button(string text, params GUILayoutOption[] options) => GUI.button(text);
		public static void Label(string text, params GUILayoutOption[] options) => GUI.label(text);
		public static GUILayoutOption Height(float height) => new GUILayoutOption { value = height };
	}
}
