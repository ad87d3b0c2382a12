using UnityEngine;
using Xunit;

// Trigger zones, pushers and ice cubes as a level joins them: static boxes, and bodies that the physics moves.
public class PhysicsTests : GameTest
{
	/// <summary>
	/// A box with a collider but no rigidbody, so it never moves.
	/// </summary>
	static GameObject Box(Vector3 at, Vector3 size)
	{
		var go = new GameObject("Box");
		go.transform.position = at;
		go.AddComponent<BoxCollider>().size = size;
		return go;
	}
	// Stands where the knight would: a Player-layer body with a capsule, feet at its position's height - 1, that keeps
	// its pace as the knight's controller does (no gravity presses it on the floor, so no friction slows it).
	static Rigidbody Walker(Vector3 at, float speed, string layer = "Player")
	{
		var go = new GameObject("Walker");
		// The layer decides which zones notice the body. Bodies on Default are ignored by
		// TriggerController and Pusher.
		go.layer = LayerMask.NameToLayer(layer);
		go.transform.position = at;
		go.AddComponent<CapsuleCollider>();
		Rigidbody rb = go.AddComponent<Rigidbody>();
		rb.velocity = new Vector3(speed, 0, 0);
		// The velocity is set once. Without gravity there is no normal force, so no friction, and
		// the pace holds.
		rb.useGravity = false;
		return rb;
	}

	TriggerController zone;
	Receiver door;
	Rigidbody walker;
	void TriggerLevel(string layer, System.Action<TriggerController> set)
	{
		Host.Build(() =>
		{
			Box(new Vector3(0, -0.5f, 0), new Vector3(40, 1, 2));
			zone = Box(new Vector3(0, 1, 0), new Vector3(2, 2, 2)).AddComponent<TriggerController>();
			zone.collider.isTrigger = true;
			door = new GameObject("Door").AddComponent<Receiver>();
			zone.triggeredObjects = new[] { door.gameObject };
			set(zone);
			// The capsule has the default radius of 0.5, and the zone spans x -1 to 1. Moving at 5
			// from x -4, the front reaches the zone after 2.5 / 5 = 0.5 s, and the back leaves at
			// x 1 after 5.5 / 5 = 1.1 s.
			walker = Walker(new Vector3(-4, 1, 0), 5, layer);
		});
	}

	// The intro drops its body with a rotation given as four raw numbers: a transform keeps it as a unit quaternion.
	[Fact]
	public void TheIntrosFallingBodyLandsOnTheFloorAndLiesThere()
	{
		Host.AddLevel("Intro", () => Levels.Intro());
		Host.LoadLevel(0);
		Host.Frames(1);
		Host.Click("Accept");
		Host.Seconds(3);
		Transform body = GameObject.Find("Falling Body(Clone)").transform;
		for (int i = 0; i < 4; i++, Host.Seconds(1)) Assert.InRange(body.position.y, 0f, 1.5f);
	}

	[Fact]
	public void KnightWalkingThroughATriggerZoneSwitchesItsTargetOnAndOff()
	{
		TriggerLevel("Player", z => z.triggerOnLeave = true);
		Host.Seconds(2);
		// These are the 0.5 s and 1.1 s from TriggerLevel, plus the fixed-step lag.
		Assert.Equal(new[] { "On@0.52", "Off@1.12" }, door.got);
		// The capsule's bottom rests at 0, on the floor's top face, and nothing pulls it down.
		Assert.Equal(1f, walker.position.y, 3);
	}

	[Fact]
	public void WithoutSendInputOnEnterItSendsOffAndFireOnceRemovesTheZone()
	{
		TriggerLevel("Player", z => { z.sendInputOnEnter = false; z.fireOnce = true; z.triggerOnLeave = true; });
		Host.Seconds(2);
		// The single Off comes at entry time, and no On is sent. zone == null uses Unity's
		// equality, which holds once the object is destroyed.
		Assert.Equal(new[] { "Off@0.52" }, door.got);
		Assert.True(zone == null);
	}

	[Fact]
	public void BodiesOnOtherLayersPassUnnoticed()
	{
		TriggerLevel("Default", z => z.triggerOnLeave = true);
		Host.Seconds(2);
		Assert.Empty(door.got);
	}

	[Fact]
	public void InputOnArmsAZoneThatStartsInactiveAndInputOffDisarmsIt()
	{
		TriggerLevel("Player", z => z.startAsActive = false);
		Host.Seconds(2);
		// The walker has already passed the inactive zone once. Only the pass after InputOn
		// counts; the pass after InputOff sends nothing.
		zone.SendMessage("InputOn");
		walker.velocity = new Vector3(-5, 0, 0);
		Host.Seconds(2);
		zone.SendMessage("InputOff");
		walker.velocity = new Vector3(5, 0, 0);
		Host.Seconds(2);
		Assert.Equal(new[] { "On@2.90" }, door.got);
	}

	Pusher pusher;
	Rigidbody PusherLevel(string layer)
	{
		Rigidbody rider = null;
		Host.Build(() =>
		{
			pusher = Box(Vector3.zero, new Vector3(2, 2, 2)).AddComponent<Pusher>();
			pusher.collider.isTrigger = true;
			// Raising the centre by 1 makes the trigger span y 0 to 2, above the piston.
			pusher.GetComponent<BoxCollider>().center = new Vector3(0, 1, 0);
			pusher.pusherObject = Box(Vector3.zero, new Vector3(2, 0.2f, 2)).AddComponent<Rigidbody>();
			// The piston is kinematic, so only Pusher moves it.
			pusher.pusherObject.isKinematic = true;
			// With speed 0, the rider's feet start at y 0.1, on the piston's top face.
			rider = Walker(new Vector3(0, 1.1f, 0), 0, layer);
		});
		return rider;
	}

	[Fact]
	public void PusherLiftsItsPistonAlongItsCurveAfterItsDelayAndThrowsTheKnightUp()
	{
		Rigidbody knight = PusherLevel("Player");
		Host.Seconds(0.3f);
		// During the delay, the piston has not moved after 0.3 s.
		Assert.Equal(0f, pusher.pusherObject.position.y);
		Host.Seconds(0.3f);
		Assert.InRange(pusher.pusherObject.position.y, 0.8f, 1.2f);
		Host.Seconds(0.5f);
		// By 1.1 s the piston has reached its full height of 2.
		Assert.Equal(2f, pusher.pusherObject.position.y);
		Assert.True(knight.position.y > 3.2f);
	}

	[Fact]
	public void PusherIgnoresBodiesThatAreNeitherKnightNorCorpse()
	{
		Rigidbody crate = PusherLevel("Default");
		Host.Seconds(1.5f);
		Assert.Equal(0f, pusher.pusherObject.position.y);
		// The crate stays where it was put, to three places.
		Assert.Equal(1.1f, crate.position.y, 3);
	}

	IceCubeController IceLevel(System.Action build)
	{
		IceCubeController cube = null;
		Host.Build(() =>
		{
			// A floor of two boxes (the far one first), the cube's front edge just past their seam on one step: it slides on over it.
			Box(new Vector3(5.898f, -0.5f, 0), new Vector3(10, 1, 2));
			// The far box spans x 0.898 to 10.898 and the near one x -10.898 to 0.898, so they
			// meet at x 0.898.
			Box(new Vector3(-5f, -0.5f, 0), new Vector3(11.796f, 1, 2));
			var go = Box(new Vector3(0, 0.5f, 0), Vector3.one);
			go.AddComponent<Rigidbody>();
			cube = go.AddComponent<IceCubeController>();
			build();
		});
		return cube;
	}

	[Fact]
	public void IceCubeSlidesOnItsFloorUntilAWallStopsIt()
	{
		// The wall's left face is at x 2.5, so the 1-wide cube stops with its centre at 2.
		IceCubeController cube = IceLevel(() => Box(new Vector3(3.5f, 1, 0), new Vector3(2, 2, 2)));
		cube.rigidbody.velocity = new Vector3(6, 0, 0);
		Host.Seconds(0.2f);
		Assert.True(cube.CanMove());
		Host.Seconds(1);
		Assert.False(cube.CanMove());
		Assert.Equal(Vector3.zero, cube.rigidbody.velocity);
		Assert.Equal(2f, cube.transform.position.x, 3);
		// The cube stays on the floor's top face: its centre stays at half its height.
		Assert.Equal(0.5f, cube.transform.position.y, 4);
	}

	[Fact]
	public void KnightPushingTheIceCubeLeavesItMovable()
	{
		// The walker's front, at x -1.5 and moving at 6, reaches the cube's face at -0.5 after
		// about 1/6 s.
		IceCubeController cube = IceLevel(() => Walker(new Vector3(-2, 1, 0), 6));
		Host.Seconds(1);
		Assert.True(cube.CanMove());
		Assert.True(cube.transform.position.x > 1f);
	}

	// The README's saw run: the saw throws the corpse along the floor, and friction stops it there.
	[Fact]
	public void ACorpseTheSawThrowsComesToRestOnTheFloor()
	{
		PlayLevel();
		Host.Press(KeyCode.LeftArrow);
		Host.Frames(14);
		Host.Press(KeyCode.Space);
		Host.Frames(210);
		Vector3 at = Object.FindObjectOfType<CorpseController>().transform.position;
		Host.Frames(50);
		Assert.True(Vector3.Distance(at, Object.FindObjectOfType<CorpseController>().transform.position) < 0.01f);
		// The corpse has not fallen through (y above -1), has stayed near the lane (|z| below 2),
		// and was thrown left past x -7.
		Assert.True(at.y > -1 && Mathf.Abs(at.z) < 2 && at.x < -7);
	}

	// Two corpses a step apart go to sleep and stay asleep against each other, until a knight walks into one.
	[Fact]
	public void CorpsesSideBySideSleepUntilAKnightWalksIntoOne()
	{
		KnightController knight = PlayLevel();
		foreach (float x in new[] { 3f, 4f })
		{
			knight.transform.position = new Vector3(x, 0, 0);
			knight.SendMessage("OnDeathLeaveBody");
			Respawn();
		}
		// Each torso is the rigidbody on the corpse's own object.
		Rigidbody[] torsos = System.Array.ConvertAll(Object.FindObjectsOfType(typeof(CorpseController)), c => ((Component)c).rigidbody);
		// Sixteen seconds lets both corpses settle and fall asleep.
		Host.Seconds(16);
		Assert.All(torsos, t => Assert.True(t.IsSleeping()));
		HoldUntil(KeyCode.RightArrow, () => !torsos[0].IsSleeping(), 150);
		Assert.False(torsos[0].IsSleeping());
	}
}
