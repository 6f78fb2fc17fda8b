/*
 * Drives EngineHost from the console. It sets the run folder and Scenes.build as the scene
 * builder, loads the first scene and steps frames until that scene reports loaded, then runs one
 * command per input line until end of input or "quit". Each frame is one EngineHost.step plus a
 * sleep that fills the rest of the frame's time. Commands that act on the scene step a frame so
 * the next command sees their effect. Unparsable numbers or missing arguments print "bad
 * arguments" and the loop goes on.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Plays Unity's part: starts the first scene, then runs the commands of standard input (see DESIGN.md)
/// with frames at Application.targetFrameRate in real time. Argument: the run folder (default ./run).
/// </summary>
class Program
{
	static readonly Stopwatch clock = Stopwatch.StartNew();

	static void frame()
	{
		double start = clock.Elapsed.TotalMilliseconds;
		EngineHost.step();
		// A frame lasts 1000 / rate ms. At 30 fps that is 33.3 ms, so a step that took 10 ms
		// sleeps 23.3 ms. A rate of zero or less falls back to 60 (16.7 ms), and a step longer
		// than the frame time does not sleep.
		double wait = 1000.0 / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60) - (clock.Elapsed.TotalMilliseconds - start);
		if (wait > 0) Thread.Sleep(TimeSpan.FromMilliseconds(wait));
	}

	/// <summary>
	/// The invariant culture makes "1.5" parse the same under any locale.
	/// </summary>
	static float number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

	static void Main(string[] args)
	{
		EngineHost.run_folder = Path.GetFullPath(args.Length > 0 ? args[0] : "run");
		Directory.CreateDirectory(EngineHost.run_folder);
		EngineHost.scene_builder = Scenes.build;
		SceneManager.LoadScene(parse_base.parse_init_level_name);
		while (Application.loadedLevelName != parse_base.parse_init_level_name) frame();

		string line;
		while ((line = Console.ReadLine()?.Trim()) != null && line != "quit")
		{
			if (line == "" || line.StartsWith("#")) continue;
			string[] c = line.Split(' ', 2);
			string a = c.Length > 1 ? c[1].Trim() : "";
			string[] w = a.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
			try
			{
				switch (c[0])
				{
					case "frames": for (int n = int.Parse(a); n > 0; n--) frame(); break;
					case "press":
						if (a == "") { EngineHost.click(); Console.WriteLine("clicked"); }
						else Console.WriteLine(EngineHost.press(a) ? "pressed " + a : "no active object " + a);
						frame();
						break;
					case "type":
						w = a.Split(' ', 2);
						Console.WriteLine(EngineHost.type(w[0], w.Length > 1 ? w[1] : "") ? "typed " + w[0] : "no text or input field " + w[0]);
						frame();
						break;
					case "look": EngineHost.look(number(w[0]), number(w[1])); break;
					case "drag":
						// The finger down at the screen's centre, moved over five frames, then lifted.
						float x = Screen.width / 2f, y = Screen.height / 2f, dx = number(w[0]), dy = number(w[1]);
						// i runs from 0 to 5, giving six pointer-down frames from the centre to
						// the full offset; a dx of 100 moves 20 per frame.
						for (int i = 0; i <= 5; i++) { EngineHost.pointer(x + dx * i / 5, y + dy * i / 5, true); frame(); }
						EngineHost.pointer(x + dx, y + dy, false);
						frame();
						Console.WriteLine("dragged " + a);
						break;
					case "show": Console.Write(EngineHost.show(a == "" ? null : a)); break;
					case "scene": SceneManager.LoadScene(a); frame(); break;
					case "send": EngineHost.send(w[0], w[1], w.Length > 2 ? w[2] : null); frame(); break;
					case "offline": case "online": EngineHost.set_offline(c[0] == "offline"); Console.WriteLine(c[0]); break;
					default: Console.WriteLine("unknown command: " + line); break;
				}
			}
			catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
			{
				Console.WriteLine("bad arguments: " + line);
			}
		}
		Application.Quit();
	}
}
