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
