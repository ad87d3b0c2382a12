// The example host: builds the levels, starts the game at level 0 (licence, intro, menu), runs frames and takes typed
// commands, one a line, printing what the game shows. Application.Quit ends it.
//   frames N | press KEY | release KEY | tap KEY | show | click TEXT | fill N TEXT | screen | server
//   started with --development it runs as a development build (debug shortcuts, level select, no server reports)
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Program
{
	static KnightController knight;

	public static void Main(string[] args)
	{
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
		Host.DevelopmentBuild = args.Contains("--development");
		Host.AddLevel("Intro", () => Levels.Intro());
		Host.AddLevel("Level 1", () => knight = Levels.PlayLevel());
		Host.AddLevel("Credits", () => Levels.Credits());
		Host.LoadLevel(0);
		Host.Frames(1);
		string line;
		while (!Application.quitRequested && (line = Console.ReadLine()) != null)
		{
			string[] words = line.Trim().Split(new[] { ' ' }, 2);
			string arg = words.Length > 1 ? words[1] : "";
			try
			{
				switch (words[0])
				{
					case "frames": Host.Frames(int.Parse(arg)); break;
					case "press": Host.Press(Key(arg)); break;
					case "release": Host.Release(Key(arg)); break;
					case "tap": Host.Tap(Key(arg)); break;
					case "show": Show(); break;
					case "click": Host.Click(arg); Host.Frames(1); break;
					case "fill": string[] f = arg.Split(new[] { ' ' }, 2); Host.Fill(int.Parse(f[0]), f.Length > 1 ? f[1] : ""); break;
					case "screen": Screen(); break;
					case "server": foreach (GameServer.Record r in GameServer.records) Console.WriteLine(r.service + " " + string.Join("&", r.fields.Select(p => p.Key + "=" + p.Value)) + (string.IsNullOrEmpty(r.answer) ? "" : " -> " + r.answer)); break;
					case "": break;
					default: Console.WriteLine("unknown command: " + words[0]); break;
				}
			}
			catch (ArgumentException e) { Console.WriteLine(e.Message); }
			catch (FormatException e) { Console.WriteLine(e.Message); }
		}
		if (Application.quitRequested) Console.WriteLine("quit");
	}

	static KeyCode Key(string name) { return (KeyCode)Enum.Parse(typeof(KeyCode), name, true); }

	static void Show()
	{
		KnightController k = knight ? knight : Util.GetKnight() ? (KnightController)Util.GetKnight().GetComponent(typeof(KnightController)) : null;
		if (k)
			Console.WriteLine("knight " + k.transform.position + " velocity " + k.GetVelocity() + " grounded " + k.IsGrounded()
				+ " grabbing " + (k.IsGrabbing() ? k.GetGrabStyle().ToString() : "no") + " facing " + (k.GetDirection().x >= 0 ? "right" : "left"));
		Console.WriteLine("camera " + Camera.main.transform.position);
		Console.WriteLine("deaths " + MainController.deathsInLevel + ", last clips: " + string.Join(", ", Host.Played.Skip(Math.Max(0, Host.Played.Count - 3)).Select(c => c.name)));
		foreach (CorpseController corpse in UnityEngine.Object.FindObjectsOfType(typeof(CorpseController)))
			Console.WriteLine("corpse " + corpse.transform.position);
	}

	// What the last GUI pass showed (blank textures, such as the fade and the letterbox, left out) and the focused control.
	static void Screen()
	{
		Console.WriteLine("level " + Application.loadedLevel + " (" + Application.loadedLevelName + ")" + (Time.timeScale == 0 ? ", paused" : ""));
		foreach (GUIEntry e in Host.Screen) if (e.kind != "Texture") Console.WriteLine(e);
		if (Host.Focused != "") Console.WriteLine("focused: " + Host.Focused);
	}
}
