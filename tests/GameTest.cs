using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Every test starts from an empty engine: the engine stand-in is one process-wide world, as Unity's is.
public abstract class GameTest
{
	protected GameTest() { Host.Reset(); }

	// A component on an object outside the scene: it gets no messages, so its rules can be called alone.
	protected static T Loose<T>() where T : Component { return Host.Prefab(() => new GameObject(typeof(T).Name).AddComponent<T>()); }
}

// Stands where a level's target would: notes each InputOn/InputOff it receives, with the time.
public class Receiver : MonoBehaviour
{
	public System.Collections.Generic.List<string> got = new System.Collections.Generic.List<string>();
	void InputOn() { got.Add("On@" + Time.time.ToString("F2")); }
	void InputOff() { got.Add("Off@" + Time.time.ToString("F2")); }
}
