/*
 * Builds small scenes of switches, pressure plates, moving platforms, a conveyor, a spawner, ice
 * cubes and lights from Levels helpers inside Host.Build. The tests then drive them by moving a
 * kinematic Player-layer body, by moving the level-1 knight, or by sending InputOn and InputOff
 * directly. Results are read from Receiver targets, which log each message with its time, and from
 * lights, animators and transforms. Host.Frames and Host.Seconds advance the engine, and the
 * expectations below treat ten frames as 0.2 s.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Info = ConveyorController.ConveyorAttachInfo;

// Switches, moving things and lights, in scenes built as a level joins them.
public class SwitchTests : GameTest
{
	/// <summary>
	/// Set by the tests that load level 1; body is set by Body.
	/// </summary>
	KnightController knight;
	Transform body;

	static Receiver Target(string name) { return new GameObject(name).AddComponent<Receiver>(); }
	/// <summary>
	/// Drops the times and joins each receiver's list in the order given, not in time order:
	/// Got(lamp, door) lists all of lamp's messages before any of door's.
	/// </summary>
	static string[] Got(params Receiver[] rs) { return rs.SelectMany(r => r.got).Select(g => g.Split('@')[0]).ToArray(); }
	/// <summary>
	/// Compares within 0.01 units and prints both vectors when it fails.
	/// </summary>
	static void Near(Vector3 expected, Vector3 actual) { Assert.True((expected - actual).magnitude < 0.01f, expected + " != " + actual); }
	/// <summary>
	/// Reaches only non-public instance fields declared on the object's runtime type.
	/// </summary>
	static void Set(object o, string field, object value) { o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(o, value); }

	// A Player-layer body moved about, three frames a stop.
	void Body()
	{
		GameObject go = Levels.Block("Body", new Vector3(-5, 1, 0), new Vector3(1, 2, 1));
		go.layer = Levels.Player;
		// It is kinematic, so the tests move it by setting its position and physics never pushes
		// it.
		go.AddComponent<Rigidbody>().isKinematic = true;
		body = go.transform;
	}
	/// <summary>
	/// Each stop is a jump: the body leaves one place and appears at the next without crossing the
	/// space between.
	/// </summary>
	void Visit(params float[] xs) { foreach (float x in xs) { body.position = new Vector3(x, 1, 0); Host.Frames(3); } }

	[Fact]
	public void KnightOnLevelOnesButtonLiftsTheGate()
	{
		Host.Build(() => knight = Levels.PlayLevel());
		Host.Frames(3);
		Transform gate = GameObject.Find("Gate").transform;
		Assert.Equal(2, gate.position.y, 3);
		// Placed 0.6 below the button's position; within 1.2 s the gate must rise from 2 to 6.5.
		knight.transform.position = GameObject.Find("Gate Button").transform.position - Vector3.up * 0.6f;
		Host.Seconds(1.2f);
		Assert.Equal(6.5f, gate.position.y, 3);
	}

	[Fact]
	public void PressureButtonHeldByAKnightUntilItDies()
	{
		Receiver door = null;
		ButtonTrigger button = null;
		// The button is not a toggle (false), it signals the door, and it sits at x = -6, where
		// the knight is dropped.
		Host.Build(() => { knight = Levels.PlayLevel(); Object.DestroyImmediate(GameObject.Find("Pit")); button = Levels.Button("Button", new Vector3(-6, 0, 0), false, (door = Target("Door")).gameObject); });
		Host.Frames(2);
		foreach (float x in new[] { -6, 0, -6 })
		{
			knight.transform.position = new Vector3(x, 0, 0);
			// Leaving gets one frame more than entering, which leaves room for the Off that comes
			// two steps after leaving.
			Host.Frames(x < 0 ? 3 : 4);
			Assert.Equal(x < 0 ? button.onColour : button.offColour, button.attachedLight.light.color);
		}
		// Dying while still on the button sends the last Off, as the fourth entry shows.
		knight.SendMessage("Eat");
		Host.Frames(2);
		// on the step after entering; off two steps after leaving (the collision hack) or once the knight is dying
		Assert.Equal(new[] { "On@0.08", "Off@0.16", "On@0.22", "Off@0.28" }, door.got);
		Assert.Equal(new[] { "Press", "UnPress", "Press", "UnPress" }, button.animation.played);
	}

	[Fact]
	public void LinkedToggleButtonsFlipTogether()
	{
		// Both are toggles (true); only a has its own target, the lamp, while the link ties both
		// buttons to the door.
		Receiver lamp = Target("Lamp"), door = Target("Door");
		ButtonTrigger a = null, b = null;
		Host.Build(() =>
		{
			a = Levels.Button("A", Vector3.zero, true, lamp.gameObject);
			b = Levels.Button("B", new Vector3(5, 0, 0), true);
			var link = new GameObject("Link").AddComponent<ButtonLink>();
			link.buttons = new[] { a.gameObject, b.gameObject };
			link.triggeredObjects = new[] { door.gameObject };
			Body();
		});
		Visit(0, -5);
		// Pressing a alone has flipped b as well, its light included.
		Assert.True(b.triggered && b.attachedLight.light.color == b.onColour);
		// Going back to a flips both off, then stepping on b flips both on again.
		Visit(0, -5, 5);
		Assert.Equal(new[] { "On", "Off", "On", "Off", "On" }, Got(lamp, door));
		Assert.True(a.triggered);
	}

	/// <summary>
	/// Builds a trigger plate 1.5 by 0.6 by 2 with an Animator. The first receiver goes to
	/// triggeredObjects and the second to internalTriggers, each a public field found by name; a
	/// null leaves its field untouched.
	/// </summary>
	static T Plate<T>(float x, params Receiver[] targetAndInner) where T : Component
	{
		GameObject plate = Levels.Block(typeof(T).Name, new Vector3(x, 0.6f, 0), new Vector3(1.5f, 0.6f, 2));
		plate.collider.isTrigger = true;
		plate.AddComponent<Animator>();
		T t = plate.AddComponent<T>();
		for (int i = 0; i < targetAndInner.Length; i++)
			if (targetAndInner[i] != null) typeof(T).GetField(i == 0 ? "triggeredObjects" : "internalTriggers").SetValue(t, new[] { targetAndInner[i].gameObject });
		return t;
	}

	[Fact]
	public void MecButtonsAndTogglesSignalTheirTargets()
	{
		Receiver t1 = Target("T1"), i1 = Target("I1"), t2 = Target("T2"), i2 = Target("I2"), t3 = Target("T3"), i3 = Target("I3");
		MEC_Button button = null;
		MEC_Toggle inverted = null, right = null;
		Host.Build(() =>
		{
			button = Plate<MEC_Button>(0, t1, i1);
			inverted = Plate<MEC_Toggle>(5, t2, i2);
			inverted.startDisabled = true;
			// It has no target of its own, so only its inner trigger i3 and the link's t3 report
			// it.
			right = Plate<MEC_Toggle>(15, null, i3);
			var link = new GameObject("Link").AddComponent<MEC_Toggle_Link>();
			// The link joins an unwired toggle at 10 with right at 15, so pressing the one at 10
			// flips right.
			link.buttons = new[] { Plate<MEC_Toggle>(10).gameObject, right.gameObject };
			link.triggeredObjects = new[] { t3.gameObject };
			Body();
		});
		Visit(0);
		// A press sets the plate animator's "triggered" bool.
		Assert.True(button.GetComponent<Animator>().GetBool("triggered"));
		Visit(-5, 5);
		Assert.Equal(new[] { "On", "Off", "On", "Off" }, Got(t1, i1));
		Assert.Equal(new[] { "On", "On", "Off" }, Got(t2, i2));		// inverted: its inner one on from the start
		var animator = inverted.GetComponent<Animator>();
		Assert.True(animator.GetBool("EventCycle"));
		// Playing the toggling state for one frame clears EventCycle again.
		animator.Play("Toggling", "Playing");
		Host.Frames(1);
		Assert.False(animator.GetBool("EventCycle"));
		Visit(10);		// the linked toggle moves with the one pressed
		Assert.True(right.triggered);
		// One On each: t3's from the link, and i3's from right's inner trigger.
		Assert.Equal(new[] { "On", "On" }, Got(t3, i3));
		foreach (float x in new float[] { 0, 10, 10 }) { Visit(x); Object.Destroy(body.gameObject); Host.Frames(1); Body(); }	// each time gone without leaving: the plate forgets it
		Assert.Equal(new[] { "On", "Off", "On", "Off" }, Got(t1));
		Assert.True(right.triggered);		// toggled off and on again
	}

	[Fact]
	public void ToggleSwitchTurnsAtEachChangeAlongItsCurve()
	{
		MEC_ToggleSwitch lever = null;
		// A one-second turn, eased in and out.
		Host.Build(() => { lever = new GameObject("Lever").AddComponent<MEC_ToggleSwitch>(); lever.turnTime = 1; lever.turnCurve = AnimationCurve.EaseInOut(0, 0, 1, 1); });
		Host.Frames(1);
		lever.SendMessage("InputOn");
		Host.Frames(10);
		// Ten frames are 0.2 of the one-second turn, so the lever has turned 90 times the curve's
		// value at 0.2.
		Assert.Equal(90 * lever.turnCurve.Evaluate(0.2f), Vector3.Angle(Vector3.forward, lever.transform.forward), 2);
		foreach (string input in new[] { "InputOn", "InputOn", "InputOff" })
		{
			lever.SendMessage(input);
			Host.Seconds(1.1f);
		}
		// The repeated InputOn is no change; the first On and the Off give two turns of 90, so 180
		// from the start.
		Assert.Equal(180, Vector3.Angle(Vector3.forward, lever.transform.forward), 2);
	}

	[Fact]
	public void PlatformsFollowSplinesAndDropAtCycleEnds()
	{
		MovingPlatform platform = null, loop = null;
		Vector3 end = new Vector3(4, 0, 0);
		Host.Build(() =>
		{
			// One ping-pongs and one loops between (0,0,0) and (4,0,0); the loop sits 5 units up.
			platform = Levels.Platform("Platform", Vector3.zero, Vector3.one, MovingPlatform.PlatformStyle.PingPong, Vector3.zero, end);
			loop = Levels.Platform("Loop", Vector3.up * 5, Vector3.one, MovingPlatform.PlatformStyle.Looping, Vector3.zero, end);
			var dropper = new GameObject("Dropper").AddComponent<MovingPlatformDropper>();
			dropper.transform.parent = platform.transform;
			// One unit below the platform, where the crates hang.
			dropper.transform.localPosition = -Vector3.up;
			Set(dropper, "objectToCreate", Host.Prefab(() => new GameObject("Crate", typeof(BoxCollider), typeof(Rigidbody), typeof(HingeJoint))));
			// Private fields, set by reflection: the prefab to drop and how long a dropped one
			// lives.
			Set(dropper, "killDelay", 1f);
		});
		// The platform's only child is the dropper; two path nodes sit under "PlatformNodes".
		Assert.Equal(new[] { 1, 2 }, new[] { platform.transform.childCount, GameObject.Find("PlatformNodes").transform.childCount });
		Host.Seconds(0.5f);
		GameObject first = GameObject.Find("Crate(Clone)");
		// Halfway through its run at 0.5 s, the platform is at x = 2, with a crate hanging one
		// unit below it.
		Near(new Vector3(2, 0, 0), platform.transform.position);
		Near(new Vector3(2, -1, 0), first.transform.position);
		loop.SendMessage("InputOn");
		Host.Seconds(0.7f);		// on the way back: the crate fell at the turn; the loop stopped at 2
		// At 1.2 s the ping-pong is 0.2 s past its turn at the end, so it stands where the curve
		// is at 0.8, times the run length of 4.
		Assert.Equal(platform.runCurve.Evaluate(0.8f) * 4, platform.transform.position.x, 4);
		Assert.True(first.transform.parent == null && first.hingeJoint == null && first.transform.position.y < -1.1f);
		Assert.Equal(2, loop.transform.position.x, 4);
		loop.SendMessage("InputOff");
		Host.Seconds(0.9f);		// back at the start: a new crate, the old one gone after killDelay
		// Unity's bool test on a destroyed object gives false.
		Assert.False(first);
		// The new crate hangs from the platform by its hinge.
		Assert.Equal(platform.rigidbody, GameObject.Find("Crate(Clone)").hingeJoint.connectedBody);
		Assert.Equal(loop.runCurve.Evaluate(0.4f) * 4, loop.transform.position.x, 3);
	}

	[Fact]
	public void ConveyorCarriesObjectsRoundItsLoop()
	{
		ConveyorController conveyor = null;
		ButtonTrigger button = null;
		Transform lamp = null;
		Host.Build(() =>
		{
			conveyor = new GameObject("Conveyor").AddComponent<ConveyorController>();
			// A loop of radius 1 around the segment from (-2,0,0) to (2,0,0).
			conveyor.pointA = new Vector3(-2, 0, 0); conveyor.pointB = new Vector3(2, 0, 0); conveyor.SetRadius(1);
			// 0.625 loops a second.
			conveyor.cycleFrequency = 0.625f;
			conveyor.attachedObjectButton = (button = Levels.Button("Saw Button", new Vector3(10, 0, 0), false)).gameObject;
			conveyor.dummyPrefab = Host.Prefab(() => new GameObject("Dummy", typeof(MeshRenderer), typeof(Rigidbody)).transform);
			conveyor.dummyPrefab.rigidbody.isKinematic = true;
			conveyor.connectorPrefab = Host.Prefab(() => new GameObject("Connector", typeof(ConveyorConnector)).transform);
			Transform saw = Host.Prefab(() => new GameObject("Saw", typeof(MeshRenderer)).transform);
			saw.localScale = new Vector3(2, 1, 1);
			(lamp = new GameObject("Lamp").transform).parent = conveyor.transform;
			// The saw is cloned onto every dummy; the lamp, already in the scene, is handed to one
			// dummy by its 0.3 offset.
			conveyor.conveyorObjectsList = new[] { new Info { @object = saw }, new Info { @object = lamp, cycleOffset = 0.3f } };
		});
		Host.Frames(1);
		Transform[] dummies = conveyor.transform.Cast<Transform>().ToArray();
		Assert.Equal(8, dummies.Length);		// a saw 2 wide every 2 round a loop of 8 + 2 pi
		Assert.Equal(dummies.Select(d => d.Find("Saw(Clone)").gameObject), button.triggeredObjects);
		// 0.3 of a loop with eight dummies is 2.4 slots, so it goes to dummy 2.
		Assert.Equal(dummies[2], lamp.parent);		// the dummy at or before its place
		// Building the conveyor logs nothing.
		Assert.Empty(Host.Logs);
		Vector3[] start = dummies.Select(d => d.position).ToArray();
		// Every start point lies 1 from the nearest point of the segment, on the loop of radius 1.
		foreach (Vector3 p in start) Assert.Equal(1, (p - new Vector3(Mathf.Clamp(p.x, -2, 2), 0, 0)).magnitude, 4);
		Host.Frames(10);		// an eighth of the loop
		// In 0.2 s at 0.625 loops a second, each dummy moves 0.125 of the loop, one slot, onto the
		// next dummy's start.
		for (int i = 0; i < 8; i++) Near(start[(i + 1) % 8], dummies[i].position);
		for (int i = 0; i < 8; i++)		// each link faces the dummy before its own, the first the last
		{
			Transform link = dummies[i].GetComponentInChildren<ConveyorConnector>().transform;
			// Index (i + 7) % 8 is i - 1 wrapped round: for dummy 0 it is 7.
			Assert.True(Vector3.Angle(link.forward, dummies[(i + 7) % 8].position - link.position) < 2);
		}
		conveyor.SendMessage("InputOn");
		Host.Frames(5);
		// After InputOn, dummy 0 is still at start[1] five frames later: the loop has stopped.
		Near(start[1], dummies[0].position);
		conveyor.reverse = true;
		conveyor.SendMessage("InputOff");
		Host.Frames(20);
		// Reversed, 20 frames are 0.25 of a loop, two slots back: from start[1] to start[7].
		Near(start[7], dummies[0].position);
	}

	[Fact]
	public void SpawnerKeepsUpToMaxSpawnedWhileRunning()
	{
		ObjSpawner spawner = null;
		Host.Build(() =>
		{
			spawner = new GameObject("Spawner").AddComponent<ObjSpawner>();
			// Clones of a bare Boulder; with maxSpawned 2 and the spawner as parent, set next, its
			// child count is the number alive.
			spawner.objectTemplate = Host.Prefab(() => new GameObject("Boulder").transform);
			spawner.maxSpawned = 2; spawner.useThisObjectAsParent = true;
		});
		Host.Seconds(3.1f);
		Assert.Equal(2, spawner.transform.childCount);
		// Destroy takes effect at the end of the frame, so the counts below come after it.
		Object.Destroy(spawner.transform.GetChild(0).gameObject);
		foreach (string input in new[] { "InputOn", "InputOff" })
		{
			spawner.SendMessage(input);
			Host.Seconds(0.1f);
			// After InputOn the lost boulder is not replaced within 0.1 s; after InputOff the
			// count is back to 2.
			Assert.Equal(input == "InputOn" ? 1 : 2, spawner.transform.childCount);
		}
	}

	static Transform IceCube(float x, float width, float height)
	{
		// Centred at half its height, so its base is on y = 0.
		GameObject cube = Levels.Block("Ice Cube", new Vector3(x, height / 2, 0), new Vector3(width, height, 2));
		cube.AddComponent<Rigidbody>();
		return cube.AddComponent<IceCubeController>().transform;
	}

	[Fact]
	public void KnightPushesFreeIceButBlockedIceIsAWall()
	{
		Transform tall = null, low = null;
		Host.Build(() =>
		{
			knight = Levels.PlayLevel();
			Object.DestroyImmediate(GameObject.Find("Pit"));
			Object.DestroyImmediate(GameObject.Find("Saw"));
			// The spawn point moves with the knight, so a respawn would come back here.
			knight.transform.position = knight.spawnPoint.position = new Vector3(-6.8f, 0, 0);
			// The tall cube is to the knight's left; the wide low one is to its right, between it
			// and the wall.
			tall = IceCube(-8.3f, 1, 2);
			low = IceCube(-4.8f, 1.8f, 1);
			Levels.Block("Wall", new Vector3(-2, 1, 0), new Vector3(2, 2, 4));
		});
		Host.Frames(5);
		Host.Press(KeyCode.LeftArrow);
		Host.Seconds(0.25f);
		Assert.True(tall.position.x < -8.4f);		// too tall to climb: pushed
		Host.Release(KeyCode.LeftArrow);
		Host.Press(KeyCode.RightArrow);
		Host.Seconds(3);
		// The wall spans x from -3 to -1, and the low cube, 1.8 wide, stops with its face on it,
		// centre at -3 - 0.9 = -3.9.
		Assert.Equal(-3.9f, low.position.x, 2);		// pushed to the wall, then blocked: a wall to the knight
		Assert.InRange(knight.transform.position.x, -5.5f, -5.15f);
	}

	[Fact]
	public void LightsBlendAndFogFollowsTheCamera()
	{
		LightSwitch lamp = null;
		Transform camera = null;
		Host.Build(() =>
		{
			lamp = new GameObject("Lamp", typeof(Light)).AddComponent<LightSwitch>();
			// Endpoints A and B for colour, intensity and range.
			lamp.colourA = Color.black; lamp.colourB = Color.white; lamp.intensityA = 1; lamp.intensityB = 3; lamp.rangeA = 10; lamp.rangeB = 20;
			GameObject zone = Levels.Block("Dark Zone", new Vector3(5, 1, 0), new Vector3(2, 2, 2));
			zone.collider.isTrigger = true;
			// The zone shifts the scene's ambient light to black over one second.
			var shift = zone.AddComponent<LightTrigger>(); shift.endColour = Color.black; shift.timeToShift = 1;
			Body();
			(camera = new GameObject("Main Camera", typeof(Camera), typeof(CameraFog)).transform).position = new Vector3(0, 5, -20);
		});
		// Ambient light starts white, so the shift shows as a fall from 1 to 0.
		RenderSettings.ambientLight = Color.white;
		Host.Frames(1);
		lamp.SendMessage("InputOn");
		Host.Seconds(0.5f);
		// Half a second into InputOn the lamp is halfway: grey, with intensity 2 and range 15.
		Assert.True(new Color(0.5f, 0.5f, 0.5f, 1) == lamp.light.color);
		Assert.Equal(2 + 15, lamp.light.intensity + lamp.light.range, 3);
		body.position = new Vector3(5, 1, 0);		// into the dark zone
		lamp.SendMessage("InputOff");
		Host.Seconds(0.5f);
		// The sum is taken as 1 + 0.5 to one decimal place, with the ambient light halfway to
		// black.
		Assert.Equal(1 + 0.5f, lamp.light.intensity + RenderSettings.ambientLight.r, 1);
		Host.Seconds(0.6f);
		Assert.True(Color.black == RenderSettings.ambientLight);
		// With the camera 20 back on z, fog ends at 290; moving it to 25 back gives 295, so the
		// fog end follows the camera's distance.
		Assert.Equal(300 - (30 - 20), RenderSettings.fogEndDistance, 3);
		camera.position = new Vector3(0, 5, -25);
		Host.Frames(1);
		Assert.Equal(300 - (30 - 25), RenderSettings.fogEndDistance, 3);
	}
}
