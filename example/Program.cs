// The host's part: runs the frame loop and turns typed commands into taps, key presses and waits.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		// The first argument, when given, is where player prefs are kept. Without it,
		// playerprefs.json is used.
		EngineHost.PrefsPath = args.Length > 0 ? args[0] : "playerprefs.json";
		Scenes.Register();
		// The logger is kept alive across scene loads before the first scene opens.
		UnityEngine.Object.DontDestroyOnLoad(CLogger.Instance.gameObject);
		Scenes.Boot();
		Console.WriteLine("Commands: click PATH | slide PATH VALUE | key KEY | axis NAME VALUE | wait SECONDS | show [PATH] | scene NAME | quit");
		string line;
		// The loop ends on quit or at the end of input. Blank lines and lines starting with # are
		// skipped without being echoed.
		while (!EngineHost.Quitted && (line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) continue;
			Console.WriteLine("> " + line);
			Execute(line);
		}
		// Quit runs only if the game has not already quit itself.
		if (!EngineHost.Quitted) Application.Quit();
	}

	/// <summary>Runs one typed command; the frames it takes let the game answer.</summary>
	public static void Execute(string line)
	{
		// Only the first space splits the command, so "slide UI Root/Bar 0.5" gives "slide" and
		// "UI Root/Bar 0.5".
		string[] words = line.Split(' ', 2);
		string rest = words.Length > 1 ? words[1].Trim() : "";
		switch (words[0])
		{
			case "click":
				GameObject go = Scenes.Find(rest);
				GameObject popup = Scenes.Find("UI Root/PopupPanel");
				// A tap is refused when any child of PopupPanel is active and the target is not
				// inside a CDialog, since an open dialog takes the tap.
				if (go == null) Console.WriteLine("No active object " + rest);
				else if (popup != null && popup.transform.Cast<Transform>().Any(t => t.gameObject.activeSelf) && go.transform.GetComponentInParent<CDialog>() == null)
					Console.WriteLine("The open dialog takes the tap");
				else if (!EngineHost.Click(go)) Console.WriteLine(rest + " does not take a tap");
				// Every click runs 0.1 seconds of frames, even a refused one.
				EngineHost.Run(0.1f);
				break;
			case "slide":
				// The value comes after the last space, so the path itself may contain spaces, as
				// in "UI Root".
				int space = rest.LastIndexOf(' ');
				UIProgressBar bar = space < 0 ? null : Scenes.Find(rest.Substring(0, space))?.GetComponent<UIProgressBar>();
				if (bar == null) Console.WriteLine("No active slider " + rest);
				else bar.value = float.Parse(rest.Substring(space + 1));
				EngineHost.Run(0.1f);
				break;
			case "key":
				// Key names are matched without regard to case.
				if (Enum.TryParse(rest, true, out KeyCode key)) { EngineHost.Key(key); EngineHost.Run(0.1f); }
				else Console.WriteLine("Unknown key " + rest);
				break;
			case "axis":
				string[] axis = rest.Split(' ');
				// Setting an axis runs no frames. It takes effect on the next wait or on another
				// command that runs frames.
				EngineHost.SetAxis(axis[0], float.Parse(axis[1]));
				break;
			case "wait":
				EngineHost.Run(float.Parse(rest));
				break;
			case "show":
				Scenes.Show(rest, Console.Out);
				break;
			case "scene":
				Application.LoadLevel(rest);
				EngineHost.Run(0.1f);
				break;
			case "quit":
				Application.Quit();
				break;
			default:
				Console.WriteLine("Unknown command " + words[0]);
				break;
		}
	}
}
