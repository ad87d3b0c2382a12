using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Every test starts from an empty engine: the engine stand-in is one process-wide world, as Unity's is.
public abstract class GameTest
{
	protected GameTest()
	{
		// The engine world is emptied before the statics are restored, so nothing left from the
		// last test runs against the restored values.
		Host.Reset();
		// Every writable static of MainController is set back to its start value. Consts and
		// readonly fields are skipped because they cannot be set.
		for (int i = 0; i < controllerStatics.Length; i++) controllerStatics[i].SetValue(null, controllerStart[i]);
	}
	// MainController keeps the game's flow in statics (deaths, pause, fade...): each test starts them afresh, as a new player would.
	static readonly System.Reflection.FieldInfo[] controllerStatics = typeof(MainController).GetFields(System.Reflection.BindingFlags.Static
		| System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).Where(f => !f.IsLiteral && !f.IsInitOnly).ToArray();
	/// <summary>
	/// These values are captured once, when GameTest's statics are first initialised, before any
	/// test runs. Later tests therefore get the start values, not what an earlier test left behind.
	/// </summary>
	static readonly object[] controllerStart = controllerStatics.Select(f => f.GetValue(null)).ToArray();

	// A component on an object outside the scene: it gets no messages, so its rules can be called alone.
	protected static T Loose<T>() where T : Component { return Host.Prefab(() => new GameObject(typeof(T).Name).AddComponent<T>()); }

	// The example's level 1, loaded and run until the camera has brought the knight to life.
	protected static KnightController PlayLevel()
	{
		KnightController knight = null;
		// The builder runs only when the level loads, so knight stays null until LoadLevel.
		Host.AddLevel("Level 1", () => knight = Levels.PlayLevel());
		Host.LoadLevel(0);
		Host.Frames(15);
		return knight;
	}

	// The dead knight's player presses Jump, and the next knight comes.
	protected static void Respawn() { Host.Tap(KeyCode.Space); Host.Frames(5); }

	// Holds a key for as many frames as it takes until the condition holds (at most max).
	protected static void HoldUntil(KeyCode key, System.Func<bool> done, int max = 500)
	{
		Host.Press(key);
		// The condition is checked before each frame, so no frame passes if it already holds.
		// After max frames the key is released whether or not the condition ever held.
		for (int i = 0; i < max && !done(); i++) Host.Frames(1);
		Host.Release(key);
	}
}

// Stands where a level's target would: notes each InputOn/InputOff it receives, with the time.
public class Receiver : MonoBehaviour
{
	public System.Collections.Generic.List<string> got = new System.Collections.Generic.List<string>();
	void InputOn() { got.Add("On@" + Time.time.ToString("F2")); }
	void InputOff() { got.Add("Off@" + Time.time.ToString("F2")); }
	void Burn() { got.Add("Burn"); }
}
