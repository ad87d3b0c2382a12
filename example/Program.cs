// The example host: builds the level, runs frames and takes typed commands, one a line, printing what the game shows.
//   frames N | press KEY | release KEY | tap KEY | show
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
		Host.AddLevel("Level 1", () => knight = Levels.PlayLevel());
		Host.LoadLevel(0);
		Host.Frames(1);
		string line;
		while ((line = Console.ReadLine()) != null && !Application.quitRequested)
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
					case "": break;
					default: Console.WriteLine("unknown command: " + words[0]); break;
				}
			}
			catch (ArgumentException e) { Console.WriteLine(e.Message); }
		}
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
}
