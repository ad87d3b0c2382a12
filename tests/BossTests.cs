/*
 * Builds small scenes in code and steps them through Host to check the cannon, the level-7 dragon
 * and the mountain it brings down, NPC triggers and the widget, each against the knight. A test
 * starts from PlayLevel, or from Open, which registers a one-level build, loads it and runs 15
 * frames; it then adds its own objects, drives the knight with HoldUntil, Tap, Press and Release,
 * and asserts on positions, animator parameters, played clips and spawned prefabs. Private
 * serialized fields and the dragon's private stage type are filled by reflection. Spawned prefabs
 * are found by Unity's "(Clone)" suffix.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The cannon, the dragon boss, NPCs and the widget, built beside the example's knight.
public class BossTests : GameTest
{
	static GameObject Thing(string name, Vector3 at, params Type[] types) { var go = new GameObject(name, types); go.transform.position = at; return go; }
	/// <summary>
	/// Goes by the "(Clone)" suffix Unity gives instantiated copies: Made("Fire") looks for an
	/// object named "Fire(Clone)", so it is true once any instance has been spawned.
	/// </summary>
	static bool Made(string name) { return GameObject.Find(name + "(Clone)") != null; }
	static GameObject Fx(string name) { return Levels.Effect(name).gameObject; }
	/// <summary>
	/// Exact-name match, so clones must be asked for with their suffix, as "Bubble(Clone)".
	/// </summary>
	static Transform[] All(string name) { return Object.FindObjectsOfType(typeof(Transform)).Cast<Transform>().Where(t => t.name == name).ToArray(); }

	// A bare level: floor, attributes, camera, main controller, roster and the knight at 0, brought to life.
	static KnightController Open(Action<KnightController> build)
	{
		// Only assigned when the build runs inside Host.LoadLevel(0), so it stays null until then.
		KnightController knight = null;
		Host.AddLevel("Level", () =>
		{
			Levels.Block("Floor", new Vector3(40, -0.5f, 0), new Vector3(100, 1, 4));
			new GameObject("Level Attributes", typeof(AudioSource)).AddComponent<LevelAttributes>().bounds = new Rect(-10, -5, 100, 40);
			Thing("Main Camera", new Vector3(0, 5, -15), typeof(Camera), typeof(CameraFocus)).tag = "MainCamera";
			Levels.Controller();
			Levels.Roster();
			knight = Levels.Knight(Vector3.zero);
			build(knight);
		});
		Host.LoadLevel(0);
		Host.Frames(15);
		return knight;
	}
	static CameraScrolling Cam { get { return Camera.main.GetComponent<CameraScrolling>(); } }
	static void Until(Func<bool> done, float seconds)
	{
		// The budget is a frame count: seconds divided by the frame time, e.g. 10 seconds at 0.02
		// s a frame gives at most 500 frames, and it stops early once done() holds.
		for (int i = 0; i < seconds / Host.FrameTime && !done(); i++) Host.Frames(1);
		Assert.True(done());
	}
	// What the editor writes into a script's private serialized fields.
	static void Set(object o, string field, object value)
	{
		FieldInfo f = null;
		// GetField with NonPublic does not return private fields declared on a base class, so the
		// loop climbs BaseType; if no class declares the field, t becomes null and the loop throws
		// a NullReferenceException.
		for (Type t = o.GetType(); f == null; t = t.BaseType) f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic);
		f.SetValue(o, value);
	}
	/// <summary>
	/// The dragon test reads 1 here while the dragon holds the camera and 0 once the camera is back
	/// on the knight.
	/// </summary>
	static float LetterBox { get { return (float)typeof(MainController).GetField("letterDir", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null); } }

	// Level 7's dragon at x 40: its cloud (a trigger), jaw, belly, spines over the spawn point; stages: a delay, an output.
	static DragonController Dragon(params object[] stages)
	{
		GameObject go = Levels.Zone("Dragon", new Vector3(40, 1, 0), new Vector3(4, 2, 4));
		go.AddComponent<Animation>();
		var animation = go.AddComponent<DragonAnimation>();
		animation.landingEffect = Levels.Effect("Dust");
		animation.crashEffect = Levels.Effect("Crash");
		Transform bone = go.transform;
		// Each bone is parented to the previous one, so DragonBelly ends up five levels under the
		// dragon.
		foreach (string name in new[] { "DragonBiped", "DragonBiped Pelvis", "DragonBiped Spine", "DragonBiped Spine1", "DragonBelly" })
		{
			Transform next = new GameObject(name).transform;
			next.parent = bone;
			bone = next;
		}
		Thing("DragonJaw", new Vector3(40, 5, 0)).transform.parent = go.transform;
		// Setting parent keeps the world position, so the spines stay at x 0 above the knight's
		// spawn, not on the dragon at x 40.
		Levels.Block("Spines", new Vector3(0, 4.5f, 0), new Vector3(2, 1, 4)).AddComponent<DragonSpines>().transform.parent = go.transform;
		var dragon = go.AddComponent<DragonController>();
		// StageSettings is private and nested, so it is created with
		// Activator.CreateInstance(type, true). Arguments are read in pairs: Dragon(0.5f, a, 2.5f,
		// b) makes two stages, and a lone trailing argument is dropped by the integer division.
		Type type = typeof(DragonController).GetNestedType("StageSettings", BindingFlags.NonPublic);
		Array settings = Array.CreateInstance(type, stages.Length / 2);
		for (int i = 0; i < settings.Length; i++)
		{
			object stage = Activator.CreateInstance(type, true);
			type.GetField("delay").SetValue(stage, stages[2 * i]);
			// Only the component's transform is stored, so a Receiver or a Lvl7Collapse can both
			// serve as a stage output.
			type.GetField("outputs").SetValue(stage, new[] { ((Component)stages[2 * i + 1]).transform });
			settings.SetValue(stage, i);
		}
		Set(dragon, "stageSettings", settings);
		dragon.fireball = Host.Prefab(() =>
		{
			var ball = new GameObject("Fireball", typeof(Rigidbody), typeof(FireballController)).AddComponent<SphereCollider>();
			ball.isTrigger = ball.rigidbody.isKinematic = true;
			ball.radius = 0.25f;
			ball.GetComponent<FireballController>().impactRadius = 0.5f;
			return ball.transform;
		});
		return dragon;
	}

	// The cannonball: its hitbox, a body it makes and joins, and a stuck part of its own.
	static Transform Ball()
	{
		return Host.Prefab(() =>
		{
			var ball = new GameObject("Cannonball", typeof(SphereCollider), typeof(FixedJoint)).AddComponent<Cannonball>();
			// Gravity is off on the ball's own rigidbody; the separate body made from bodyPrefab
			// carries the 0.1 mass.
			ball.rigidbody.useGravity = false;
			ball.bodyPrefab = new GameObject("Ball Body", typeof(Rigidbody));
			ball.bodyPrefab.rigidbody.mass = 0.1f;
			ball.particlePrefab = Fx("Smoke");
			new GameObject("Stuck", typeof(Rigidbody)).transform.parent = ball.transform;
			// The child must be found after parenting, since the new object is the one made on the
			// line above.
			ball.transform.Find("Stuck").rigidbody.isKinematic = true;
			return ball.transform;
		});
	}

	[Fact]
	public void TheCannonAimsFiresItsKnightRicochetsBreaksAWallAndTheKnightRespawns()
	{
		KnightController knight = PlayLevel();
		Cannon cannon = null;
		CannonSights sights = null;
		Receiver platform = null;
		GameObject wall = null;
		Host.Build(() =>
		{
			GameObject go = Levels.Zone("Cannon", new Vector3(4, 1, 0), new Vector3(1, 2, 4));
			go.AddComponent<Animator>();
			go.AddComponent<AudioSource>().clip = new AudioClip { name = "Boom" };
			cannon = go.AddComponent<Cannon>();
			cannon.targetingLayerMask = 1;
			cannon.cannonballSpawnPoint = Thing("Muzzle", new Vector3(4, 3, 0)).transform;
			cannon.muzzleBone = cannon.cannonballSpawnPoint;
			cannon.fireEffect = Fx("Fire");
			cannon.muzzleTrailEffect = Fx("Trail");
			sights = new GameObject("Sights", typeof(MeshRenderer)).AddComponent<CannonSights>();
			sights.ricochetMarker = new GameObject("Marker").AddComponent<LineRenderer>();
			cannon.targetingSightsObject = sights;
			platform = new GameObject("Platform").AddComponent<Receiver>();
			cannon.objectsToActivate = new[] { platform.gameObject };
			cannon.cannonball = Ball();
			Levels.Block("Wall", new Vector3(11, 8, 0), new Vector3(2, 16, 4));
			wall = Levels.Block("Breakable", new Vector3(7.5f, 11.5f, 0), new Vector3(3.6f, 1, 4));
			wall.AddComponent<MeshRenderer>();
			wall.AddComponent<BreakableWall>();
		});
		Animator animator = cannon.GetComponent<Animator>();
		KnightDeaths deaths = knight.GetComponent<KnightDeaths>();
		// Walks right into the cannon's zone until its animator reports it loaded.
		HoldUntil(KeyCode.RightArrow, () => animator.GetBool("CannonLoaded"));
		float x = knight.transform.position.x;
		// Only the part before '@' is compared, so the platform must have received "Off" and then
		// "On", in that order.
		Assert.Equal(new[] { "Off", "On" }, platform.got.Select(s => s.Split('@')[0]));
		// Forces the animator into its idle blend tree state before any aiming.
		animator.Play("Base Layer.IdleBlendTree");
		// 510 frames at 0.002 is 1.02 of pitch, and the next assert reads exactly 1, so the pitch
		// stops at 1.
		HoldUntil(KeyCode.RightArrow, () => false, 510);	// the knight stays put: the keys aim the cannon now, 0.002 a frame
		Assert.InRange(knight.transform.position.x, x, x + 0.5f);
		Assert.Equal(1f, animator.GetFloat("Pitch"));
		Assert.Equal(1f, sights.GetComponent<LineRenderer>().material.color.a);
		HoldUntil(KeyCode.LeftArrow, () => false, 130);
		float pitch = animator.GetFloat("Pitch");
		// 130 frames left at 0.002 take 0.26 off the capped 1: 1 − 0.26 = 0.74.
		Assert.Equal(0.74f, pitch, 2);
		// The sights should rest on the tall wall's face: centred at x 11 and 2 wide, it starts at
		// x 10, and the wall runs from y 0 to 16.
		Assert.True(Vector3.Distance(sights.transform.position, new Vector3(10, 8, 0)) < 0.5f);
		Transform sword = knight.transform.Find("KnightBiped/KnightWeaponDummy").GetChild(0);
		Host.Tap(KeyCode.Space);
		Host.Seconds(1.1f);
		Assert.True(Made("Fire") && Made("Trail") && Cam.shaking);
		// The sword leaving the knight's weapon dummy shows the knight himself is being fired.
		Assert.Null(sword.parent);
		Cannonball ball = Object.FindObjectOfType<Cannonball>();
		Host.Frames(2);
		// Speed 100 along angle pitch·π with x negated: at 0.74 the angle is about 133°, cos ≈
		// −0.68 and sin ≈ 0.73, so the velocity is about (68, 73, 0), up and to the right, within
		// 2.
		Assert.True(Vector3.Distance(ball.rigidbody.velocity, 100 * new Vector3(-Mathf.Cos(pitch * Mathf.PI), Mathf.Sin(pitch * Mathf.PI), 0)) < 2);
		Host.Frames(60);	// off the wall, up into the breakable one above it, and gone
		// Unity's overloaded bool reads false for destroyed objects, so this checks that the
		// collider and the ball are gone, not merely that they are null references.
		Assert.True(!wall.collider && !wall.renderer.enabled && !ball);
		Assert.True(GameObject.Find("Stuck") && Made("Ball Body"));	// both children left behind
		Assert.True(deaths.IsDying() && Host.Played.Any(c => c.name.EndsWith("_death1")));
		Host.Seconds(0.5f);
		Host.Tap(KeyCode.Space);
		Host.Seconds(1);
		// After the respawn tap the knight must be back at the origin, within 0.05.
		Assert.True(!deaths.IsDying() && Vector3.Distance(knight.transform.position, Vector3.zero) < 0.05f);
		var tester = new GameObject("Tester", typeof(Animator)).AddComponent<CannonAnimationTester>();
		// Setting eventFired must turn into the animator's EventFired bool within two frames.
		tester.eventFired = true;
		Host.Frames(2);
		Assert.True(tester.GetComponent<Animator>().GetBool("EventFired"));
	}

	[Fact]
	public void ACannonballKilledWithAnEffectHandsItAllItsChildren()
	{
		Transform ball = null;
		// Instantiated, so the test works on a copy of the prefab that Ball returns.
		Host.Build(() => ball = (Transform)Object.Instantiate(Ball()));
		Host.Frames(1);
		// Gives the ball one frame to make its body before it is killed with the Flash effect.
		ball.SendMessage("KillWithEffect", Fx("Flash"));
		// A Transform enumerates its children, so this asserts the ball has none left.
		Assert.Empty(ball);
		// The two children, the stuck part and the body, now hang under the effect's clone.
		Assert.Equal(2, GameObject.Find("Flash(Clone)").transform.childCount);
	}

	[Fact]
	public void TheDragonShootsTheKnightOrTheNearestBodyEatsWhatEntersItsCloudAndFliesStageByStage()
	{
		DragonController dragon = null;
		Receiver[] outputs = null;
		Lvl7Collapse collapse = null;
		GameObject gem = null;
		KnightController knight = Open(k =>
		{
			k.name = "KnightBase";
			// The Receiver on the knight's body records what reaches the corpse left after a
			// death.
			k.GetComponent<KnightDeaths>().body.gameObject.AddComponent<Receiver>();
			outputs = new[] { "Stage 0", "Stage 1", "Stage 3" }.Select(n => new GameObject(n).AddComponent<Receiver>()).ToArray();
			collapse = Thing("Mountain", new Vector3(46, 0, 0), typeof(Animation), typeof(Lvl7Collapse)).GetComponent<Lvl7Collapse>();
			collapse.animation.clip = "Crumble";
			collapse.explosionForce = 10;
			collapse.explosionRadius = 10;
			collapse.collapseEffect = Levels.Effect("Rubble");
			GameObject rock = Levels.Block("Rock", new Vector3(46, 3, 0), Vector3.one);
			rock.AddComponent<Rigidbody>().isKinematic = true;
			rock.transform.parent = collapse.transform;
			// Four stages: 0.5 s to "Stage 0", 0.5 s to "Stage 1", 2.5 s to the mountain's
			// collapse, 0.5 s to "Stage 3".
			dragon = Dragon(0.5f, outputs[0], 0.5f, outputs[1], 2.5f, collapse, 0.5f, outputs[2]);
			gem = Thing("Gem", new Vector3(40, 3, 0), typeof(EatableObject));
			var intro = Levels.Zone("Intro", new Vector3(3, 1, 0), new Vector3(1, 2, 4)).AddComponent<Lvl7Intro>();
			intro.knight = k.transform;
			intro.dragon = dragon.transform;
			intro.gem = gem.transform;
		});
		Camera.main.GetComponent<CameraFocus>().enabled = false;	// level 7's camera goes where the dragon sends it
		KnightDeaths deaths = knight.GetComponent<KnightDeaths>();
		Animation animation = dragon.animation;
		Transform belly = All("DragonBelly")[0];
		HoldUntil(KeyCode.RightArrow, () => LetterBox == 1);	// the intro: the dragon flies, eats the gem, flies on
		Until(() => !gem, 10);
		// After the gem is eaten only the first stage has fired.
		Assert.Single(outputs[0].got);
		Assert.Empty(outputs[1].got);
		Until(() => deaths.IsDying(), 15);	// landed, it shoots the knight, who burns
		Assert.Single(outputs[1].got);
		Host.Seconds(1);
		Host.Tap(KeyCode.Space);
		Host.Seconds(0.5f);
		// The first tap respawns the knight and the second one makes him jump.
		Host.Tap(KeyCode.Space);	// respawned, the knight jumps into the spines: weighed down, the dragon flies a long stage
		Until(() => Cam.GetTarget() == dragon.transform, 1);
		Assert.Equal(1, LetterBox);
		Transform rock = collapse.transform.GetChild(0);
		// The collapse frees the rock from kinematic, unparents it and pushes it away.
		Until(() => !rock.rigidbody.isKinematic, 3);
		Assert.True(rock.parent == null && rock.rigidbody.velocity.magnitude > 0 && Made("Rubble"));
		Assert.Equal(new[] { "Crumble" }, collapse.animation.played);
		Until(() => Cam.GetTarget() == knight.transform && !deaths.IsDying(), 3);
		Assert.Equal(0, LetterBox);
		Receiver pinned = dragon.transform.Find("Spines").GetComponentInChildren<Receiver>();
		Until(() => pinned.got.Count > 1, 10);	// shot: the body on the spines, not the knight or the body on the floor
		Assert.False(deaths.IsDying());
		HoldUntil(KeyCode.RightArrow, () => knight.transform.position.x > 30);
		int fired = animation.played.Count(n => n == "DragonFire");
		Host.Seconds(3);
		Assert.Equal(fired, animation.played.Count(n => n == "DragonFire"));	// no fire at a knight this close
		HoldUntil(KeyCode.RightArrow, () => deaths.IsDying());	// into its cloud: eaten
		// The cloud is centred at x 40 and 4 wide, so its edge is at x 38, where the knight should
		// be stopped.
		Assert.InRange(knight.transform.position.x, 37, 38.5f);
		Assert.Equal(1.3f, belly.localScale.x, 3);	// the gem and the knight
		Until(() => outputs[2].got.Count == 1, 5);
	}

	[Fact]
	public void FromStageFourTheDragonHangsAndAtSevenItCrashesAndCompletesTheLevel()
	{
		DragonController dragon = null;
		// With no stages the dragon is driven only by WeightedDown messages, and it is moved to x
		// 10, inside the 100-wide floor.
		Open(k => { k.name = "KnightBase"; dragon = Dragon(); dragon.transform.position = new Vector3(10, 1, 0); });
		for (int stage = 0; stage < 8; stage++)
		{
			dragon.SendMessage("WeightedDown");
			// Each message gets 2.6 s except the fourth, which gets 4.6 s, so the longer stage can
			// finish.
			Host.Seconds(stage == 3 ? 4.6f : 2.6f);
		}
		// Only the last six clips played are compared, as the earlier stages play clips before
		// them.
		Assert.Equal("DragonTakeoff3 DragonFlightPath4 DragonHang1 DragonHang2 DragonHang3 DragonFlightPath5", string.Join(" ", dragon.animation.played.Skip(dragon.animation.played.Count - 6)));
		Assert.True(Made("Crash"));
		// Completion is seen through the in-process GameServer: a levelTimer.php record whose
		// status is "finished".
		Func<bool> completed = () => GameServer.records.Any(r => r.service == "levelTimer.php" && r["status"] == "finished");
		Assert.False(completed());
		Host.Seconds(2);
		Assert.True(completed());
	}

	[Fact]
	public void AnNPCRunsToItsTriggersLocationAndShowsOneSpeechBubbleAtATimeForFiveSeconds()
	{
		KnightController knight = PlayLevel();
		NPCController npc = null;
		Material hello = new Material((Shader)null), bye = new Material((Shader)null);
		Host.Build(() =>
		{
			npc = Thing("NPC", new Vector3(2, 0, 3), typeof(Animation), typeof(NPCController), typeof(NPCAnimation)).GetComponent<NPCController>();
			new GameObject("KnightWeaponDummy").transform.parent = npc.transform;
			// speechBubble is private, so it is set by reflection, as the editor would.
			Set(npc, "speechBubble", Host.Prefab(() => new GameObject("Bubble", typeof(MeshRenderer)).transform));
			GameObject a = Levels.Zone("Trigger A", new Vector3(3, 1, 0), new Vector3(1, 2, 4)), b = Levels.Zone("Trigger B", new Vector3(5, 1, 0), new Vector3(1, 2, 4));
			var move = a.AddComponent<MoveTrigger>();
			move.npc = npc.gameObject;
			move.locations = new[] { Thing("Location", new Vector3(12, 0, 3)) };
			// Both triggers drive the same NPC, so their bubbles compete for it.
			a.AddComponent<SpeechBubbleTrigger>().npc = b.AddComponent<SpeechBubbleTrigger>().npc = npc.gameObject;
			a.GetComponent<SpeechBubbleTrigger>().bubbleImage = hello;
			b.GetComponent<SpeechBubbleTrigger>().bubbleImage = bye;
		});
		Func<Transform[]> bubbles = () => All("Bubble(Clone)");
		// Past x 7 the knight has crossed both triggers, at x 3 and x 5.
		HoldUntil(KeyCode.RightArrow, () => knight.transform.position.x > 7);
		Host.Frames(5);
		Assert.True(npc.IsMoving());
		Assert.True(npc.animation.IsPlaying("KnightRun"));
		Assert.Equal(new Vector3(npc.transform.position.x, 0, 3), npc.transform.position);	// on its way, in a straight line
		// Only the first trigger's bubble shows, even though the knight also crossed the second
		// one.
		Assert.Equal(new[] { hello }, bubbles().Select(g => g.renderer.sharedMaterial));
		Host.Seconds(1);
		// Within about a second the NPC is exactly on the location at (12, 0, 3).
		Assert.True(npc.transform.position == new Vector3(12, 0, 3));
		Assert.False(npc.IsMoving());
		Assert.True(npc.animation.IsPlaying("KnightIdle"));
		npc.SendMessage("LookTo", knight.gameObject);
		// LookTo turns the NPC at once, to within 1° of the knight.
		Assert.True(Vector3.Angle(npc.transform.forward, knight.transform.position - npc.transform.position) < 1);
		Host.Seconds(4);
		// Five seconds after it appeared, the bubble is gone.
		Assert.Empty(bubbles());
		// Walking back left re-enters trigger B, whose bubble can show now that the first one is
		// gone.
		HoldUntil(KeyCode.LeftArrow, () => bubbles().Length > 0, 100);
		Assert.Equal(new[] { bye }, bubbles().Select(g => g.renderer.sharedMaterial));
	}

	[Fact]
	public void TheWidgetWatchesAndEatsTheKnightThatTouchesItThenBurpsAndSleepsAndEatsABodyToo()
	{
		KnightController knight = PlayLevel();
		Func<float, WidgetController> widget = x =>
		{
			GameObject go = Thing("Widget", new Vector3(x, 0.5f, 0), typeof(BoxCollider), typeof(Rigidbody), typeof(Animator), typeof(AudioSource), typeof(WidgetController));
			go.rigidbody.isKinematic = true;
			go.audio.clip = new AudioClip { name = "Chomp" };
			var view = Thing("View", go.transform.position).AddComponent<SphereCollider>();	// its eyes: a trigger on its body
			view.transform.parent = go.transform;
			view.isTrigger = true;
			view.radius = 3;
			// The view trigger sits on the IgnoreRaycast layer.
			view.gameObject.layer = Levels.IgnoreRaycast;
			var w = go.GetComponent<WidgetController>();
			w.chompEffect = Fx("Chomp");
			w.burpEffect = Fx("Burp");
			w.sleepEffect = Fx("Sleep");
			w.popupEffect = Fx("Popup");
			w.burpEmitter = w.sleepEmitter = w.popupEmitter = go.transform;
			return w;
		};
		WidgetController right = null, left = null;
		Host.Build(() =>
		{
			// The right widget is at x 5, the left at x −2, with the blades at x −3, y 4, above
			// and just left of it.
			right = widget(5);
			left = widget(-2);
			Levels.Zone("Blades", new Vector3(-3, 4, 0), new Vector3(1, 4, 4)).AddComponent<DeathLeaveBodyTrigger>();
		});
		Animator animator = right.GetComponent<Animator>();
		KnightDeaths deaths = knight.GetComponent<KnightDeaths>();
		HoldUntil(KeyCode.RightArrow, () => animator.GetBool("KnightInView"));
		// The angle is close to 0 while the knight approaches from its left.
		Assert.InRange(animator.GetFloat("KnightAngle"), 0, 0.1f);	// to its left
		HoldUntil(KeyCode.RightArrow, () => animator.GetBool("KnightContact"));
		Assert.True(MainController.CaughtWidget());
		// Cleared here so that the later assert sees only clips played from the catch on.
		Host.Played.Clear();
		Host.Seconds(0.4f);
		// At 0.4 s after the catch it has burped, but has neither chomped nor killed the knight.
		Assert.True(Made("Burp") && !Made("Chomp") && !deaths.IsDying());
		Host.Seconds(0.65f);
		// By 1.05 s it has chomped, popped up and gone to sleep, and the knight is dying.
		Assert.True(Made("Chomp") && Made("Popup") && Made("Sleep"));
		Assert.True(deaths.IsDying());
		Assert.Equal(new[] { "Chomp" }, Host.Played.Select(c => c.name));	// and no death cry
		Host.Seconds(0.5f);
		Host.Tap(KeyCode.Space);
		Host.Seconds(1);
		Host.Press(KeyCode.Space);	// leaping over the other widget into the blades above it: the body drops on it
		HoldUntil(KeyCode.LeftArrow, () => deaths.IsDying());
		Host.Release(KeyCode.Space);
		// The corpse the blades leave.
		Transform body = Object.FindObjectOfType<CorpseController>().transform;
		Until(() => left.GetComponent<Animator>().GetBool("KnightContact"), 2);
		Host.Seconds(1.1f);
		// The left widget has eaten the corpse, which is destroyed.
		Assert.False(body);
		// One popup from each widget.
		Assert.Equal(2, All("Popup(Clone)").Length);
	}
}
