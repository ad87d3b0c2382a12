/*
 * Builds each trap into the running level through Host.Build, then drives the knight with held
 * keys until MainController.deathsInLevel moves. Each test checks the trap's motion, its input
 * toggles, how it handles the corpse, the clips in Host.Played and the messages a Witness records.
 * Every test starts from PlayLevel, so the deaths and corpses it counts come only from what that
 * test did. Several steps read Time.time as a clock running since the level began, for example
 * waiting until 3 or 5.5 seconds. The helpers at the top hold the reflection, prefab and one-frame
 * sampling the tests share.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Style = OldCrusherController.CrusherStyle;

// Each trap built as a level joins it, killing the example's knight through its own code and KnightDeaths.
public class TrapTests : GameTest
{
	// A level's serialized private field, as the editor would set it.
	static void Set(object o, string field, object value) { o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(o, value); }
	/// <summary>
	/// A DeathEffect prefab under the given name, so a kill leaves a "(Clone)" object that a test
	/// can match against the corpse's parent name.
	/// </summary>
	static GameObject Effect(string name) { return Host.Prefab(() => new GameObject(name, typeof(DeathEffect))); }
	/// <summary>
	/// The tests treat the last CorpseController found as the newest body and call this only after
	/// a death, since Last throws when there is none.
	/// </summary>
	static Transform LastCorpse() { return Object.FindObjectsOfType(typeof(CorpseController)).Cast<CorpseController>().Last().transform; }
	/// <summary>
	/// Degrees the right axis moves over exactly one frame, so a saw spinning about its forward
	/// axis reads about 5 while running and 0 when stopped.
	/// </summary>
	static float Turned(Transform t) { Vector3 was = t.right; Host.Frames(1); return Vector3.Angle(was, t.right); }
	// A trigger across the floor, as the level's pit is.
	static GameObject Zone(string name, float x)
	{
		// Only x differs between zones, so each one sits on the floor in the knight's walking
		// path.
		return Levels.Zone(name, new Vector3(x, 1, 0), new Vector3(1, 2, 4));
	}

	/// <summary>
	/// The level's saw runs from the start, while one built with startAsStopped stays still. One
	/// InputOn swaps the two: a running saw's collider is a trigger and a stopped saw's collider is
	/// solid.
	/// </summary>
	[Fact]
	public void TheLevelsSawSpinsStopsOnInputAndKillsTheKnightThatJumpsThePitIntoIt()
	{
		KnightController knight = PlayLevel();
		// Looked up before Host.Build, so this finds the saw already in the level and not the new
		// one.
		SawController saw = Object.FindObjectOfType<SawController>(), stopped = null;
		Host.Build(() => (stopped = Levels.Saw(new Vector3(20, 10, 0))).startAsStopped = true);
		Host.Seconds(1);
		Assert.Equal(5f, Turned(saw.transform), 1);
		// The running saw faces world forward, so it spins in the level's plane.
		Assert.True(Vector3.Distance(Vector3.forward, saw.transform.forward) < 1e-4f && saw.collider.isTrigger);
		Assert.Equal(0f, Turned(stopped.transform), 1);
		saw.InputOn();
		stopped.InputOn();
		Host.Seconds(1);
		Assert.Equal(0f, Turned(saw.transform), 1);
		Assert.Equal(5f, Turned(stopped.transform), 1);
		Assert.True(!saw.collider.isTrigger && stopped.collider.isTrigger);
		saw.InputOff();
		// InputOff restores the trigger at once, without waiting a frame.
		Assert.True(saw.collider.isTrigger);
		// Walks left past x -2.5, then also holds jump until the first death, so the knight leaps
		// the pit into the saw.
		HoldUntil(KeyCode.LeftArrow, () => knight.transform.position.x < -2.5f);
		// Left is pressed again so it stays down while HoldUntil holds Space, and it is released
		// only after the death.
		Host.Press(KeyCode.LeftArrow);
		HoldUntil(KeyCode.Space, () => MainController.deathsInLevel > 0, 100);
		Host.Release(KeyCode.LeftArrow);
		Assert.Contains(Host.Played, c => c.name == "Saw");
		Host.Seconds(2); // each step inside, the arm comes off at its chance
		Assert.Equal(17, LastCorpse().GetComponent<CorpseController>().freezableBodies[1].gameObject.layer);
	}

	/// <summary>
	/// The crusher starts at y 4 and with maxDistance 2 must bottom out between 1.4 and 2.1 and be
	/// back near 4 by 3 seconds. InputOn holds it up while the knight stands beneath, and InputOff
	/// lets it drop and crush him within half a second.
	/// </summary>
	[Fact]
	public void ThePhysicsCrusherPushesDownReturnsStopsOnInputAndCrushesAGroundedKnight()
	{
		KnightController knight = PlayLevel();
		CrusherController crusher = null;
		GameObject effect = Host.Prefab(() => new GameObject("Crush Effect", typeof(FlattenKnight)));
		Host.Build(() =>
		{
			crusher = Levels.Block("Crusher", new Vector3(3, 4, 0), new Vector3(1.5f, 1, 2)).AddComponent<CrusherController>();
			Set(crusher, "startRunning", true);
			Set(crusher, "maxDistance", 2f);
			Set(crusher, "crushEffect", effect);
		});
		float low = 4;
		// Tracks the lowest y over the first 3 seconds of Time.time.
		while (Time.time < 3) { Host.Frames(1); low = Mathf.Min(low, crusher.transform.position.y); }
		// Brackets 4 - 2 = 2.
		Assert.InRange(low, 1.4f, 2.1f);
		Assert.InRange(crusher.transform.position.y, 3.8f, 4f);
		crusher.InputOn();
		HoldUntil(KeyCode.RightArrow, () => knight.transform.position.x > 2.5f);
		// Waits until Time.time is 5.5, however long the walk took, so the check falls at a fixed
		// point.
		Host.Seconds(5.5f - Time.time);
		Assert.InRange(crusher.transform.position.y, 3.8f, 4f);
		crusher.InputOff();
		Host.Seconds(0.5f);
		Assert.Equal(1, MainController.deathsInLevel);
		// A crush counts a death but leaves no CorpseController, and the effect instance ends with
		// no children.
		Assert.Empty(Object.FindObjectsOfType(typeof(CorpseController)));
		Assert.Equal(0, GameObject.Find("Crush Effect(Clone)").transform.childCount);
	}

	/// <summary>
	/// A staged crusher resting at y 6 above a crush point at y 0.5, both at the block's x, so it
	/// travels straight down. The style decides how input drives it.
	/// </summary>
	static OldCrusherController OldCrusher(float x, Style style)
	{
		var crusher = Levels.Block("Crusher", new Vector3(x, 6, 0), new Vector3(1.5f, 1, 2)).AddComponent<OldCrusherController>();
		crusher.crusherStyle = style;
		crusher.restPoint = new GameObject("Rest");
		crusher.restPoint.transform.position = new Vector3(x, 6, 0);
		crusher.crushPoint = new GameObject("Floor Point");
		crusher.crushPoint.transform.position = new Vector3(x, 0.5f, 0);
		crusher.impactEffect = Levels.Effect("Crush Dust");
		return crusher;
	}

	/// <summary>
	/// OncePerInput stays at rest until input, then makes a single drop and return.
	/// ContinuousInverted is already below 6 before any input, and 5.5 seconds after its input it
	/// is back at rest with the other.
	/// </summary>
	[Fact]
	public void TheStagedCrusherCyclesOncePerInputAndCrushesTheKnightItReaches()
	{
		KnightController knight = PlayLevel();
		// Records the Shake the crusher's impact sends to the main camera.
		Witness camera = Camera.main.gameObject.AddComponent<Witness>();
		OldCrusherController crusher = null, inverted = null;
		Host.Build(() => { crusher = OldCrusher(3, Style.OncePerInput); inverted = OldCrusher(10, Style.ContinuousInverted); });
		HoldUntil(KeyCode.RightArrow, () => knight.transform.position.x > 2.5f);
		Host.Seconds(1);
		Assert.Equal(6, crusher.transform.position.y, 3);
		Assert.True(inverted.transform.position.y < 6);
		crusher.InputOn();
		inverted.InputOn();
		Host.Seconds(1.1f);
		// 1.1 seconds after input the falling crusher's collider is a trigger, and once it has
		// landed it is solid again.
		Assert.True(crusher.collider.isTrigger);
		Host.Seconds(0.5f);
		Assert.Equal(1, MainController.deathsInLevel);
		Assert.Empty(Object.FindObjectsOfType(typeof(CorpseController)));
		// Exact equality: at the bottom it sits on crushPoint's y 0.5, and impactEffect has
		// spawned a Crush Dust clone.
		Assert.True(crusher.transform.position.y == 0.5f && !crusher.collider.isTrigger && GameObject.Find("Crush Dust(Clone)"));
		Assert.Contains("Shake", camera.got);
		Assert.Contains(Host.Played, c => c.name == "crush_thump");
		Host.Seconds(5.5f);
		Assert.True(crusher.transform.position.y == 6 && inverted.transform.position.y == 6);
		// A one-second delay now separates InputOn from the drop.
		crusher.firstActivationDelay = 1;
		crusher.InputOn();
		Host.Seconds(0.5f);
		crusher.InputOff();		// off before its delayed start: it stays up
		Host.Seconds(2.5f);
		Assert.Equal(6, crusher.transform.position.y, 3);
	}

	/// <summary>
	/// The spike starts retracted with its mesh at local z -1, rises to 0 on InputOn and kills the
	/// knight standing on it within one frame. A knight who walks onto the raised spike dies and is
	/// held as well. InputOff frees every held body and removes its hinges to the spike. A body
	/// dropped onto it after a retract and extend cycle attaches again and plays Impale.
	/// </summary>
	[Fact]
	public void TheRetractableSpikeImpalesOnExtendingRemembersWhileRetractedAndDetachesOnRetracting()
	{
		KnightController knight = PlayLevel();
		RetractableSpike spike = null;
		Host.Build(() =>
		{
			spike = Levels.Block("Spike", new Vector3(3, 0.5f, 0), new Vector3(2, 2, 1)).AddComponent<RetractableSpike>();
			// -90 about x turns local z, the mesh's travel axis, to point up.
			spike.transform.rotation = Quaternion.Euler(new Vector3(-90, 0, 0));
			spike.collider.isTrigger = true;
			spike.rigidbody.isKinematic = true;
			(spike.spikeMeshObject = new GameObject("Spike Mesh").transform).parent = spike.transform;
			spike.spikeMeshObject.localPosition = Vector3.zero;
			spike.startRetracted = true;
		});
		Host.Seconds(0.5f);
		Assert.Equal(-1f, spike.spikeMeshObject.localPosition.z, 3);
		HoldUntil(KeyCode.RightArrow, () => knight.transform.position.x > 2.6f);
		// Twenty frames standing on the retracted spike must not kill.
		Host.Frames(20);
		Assert.Equal(0, MainController.deathsInLevel);
		spike.InputOn();
		Host.Frames(1);
		Assert.Equal(1, MainController.deathsInLevel);
		Host.Seconds(0.5f);
		Assert.Equal(0f, spike.spikeMeshObject.localPosition.z, 3);
		// After Respawn the same knight walks right onto the raised spike for the second death.
		Respawn();
		HoldUntil(KeyCode.RightArrow, () => MainController.deathsInLevel == 2, 100);
		CorpseController[] corpses = Object.FindObjectsOfType(typeof(CorpseController)).Cast<CorpseController>().ToArray();
		Assert.Equal(2, corpses.Length);
		Assert.All(corpses, c => Assert.Equal(spike.rigidbody, c.GetAttachedTo()));
		spike.InputOff();
		Host.Frames(2);
		Assert.All(corpses, c => Assert.Null(c.GetAttachedTo()));
		Assert.All(corpses, c => Assert.DoesNotContain(c.GetComponentsInChildren<HingeJoint>(), j => j.connectedBody == spike.rigidbody));
		// Destroyed so that the only live corpse left is the one dropped next.
		foreach (CorpseController c in corpses) Object.Destroy(c.gameObject);
		spike.InputOn();
		Respawn();
		// Cleared so that Impale below can only come from this drop.
		Host.Played.Clear();
		knight.transform.position = spike.transform.position + new Vector3(0, 3, 0);
		// The death is sent straight to a knight placed 3 above the spike, so his body falls onto
		// it instead of walking in.
		knight.SendMessage("OnDeathLeaveBody");
		Host.Seconds(1);
		CorpseController dropped = Object.FindObjectsOfType(typeof(CorpseController)).Cast<CorpseController>().Single(c => !corpses.Contains(c));
		Assert.Equal(spike.rigidbody, dropped.GetAttachedTo());
		Assert.Contains(Host.Played, c => c.name == "Impale");
		spike.InputOff();
		Host.Frames(2);
		Assert.Null(dropped.GetAttachedTo());
	}

	/// <summary>
	/// Flames leave x 8 heading left at speed 4 with sphere radius 0.5 and grow to about 0.9 over a
	/// second, and each is destroyed before 1.3 seconds. The flamethrower's children are its live
	/// flames.
	/// </summary>
	[Fact]
	public void TheFlamethrowerFiresGrowingFlamesOnInputThatKillTheKnightWithItsEffect()
	{
		KnightController knight = PlayLevel();
		FlamethrowerController flamethrower = null;
		Receiver firing = null, idle = null;
		Host.Build(() =>
		{
			flamethrower = new GameObject("Flamethrower").AddComponent<FlamethrowerController>();
			flamethrower.transform.position = new Vector3(8, 1.5f, 0);
			flamethrower.transform.rotation = Quaternion.LookRotation(Vector3.left);
			flamethrower.projectileSpeed = 4;
			flamethrower.projectile = Host.Prefab(() =>
			{
				var flame = new GameObject("Flame").AddComponent<FlamethrowerProjectileController>();
				flame.rigidbody.useGravity = false;
				flame.deathEffect = Effect("Burn Effect");
				return flame.transform;
			});
			flamethrower.objectsEnabledWhileFiring = new[] { (firing = new GameObject("Flames").AddComponent<Receiver>()).transform };
			flamethrower.objectsEnabledWhileIdle = new[] { (idle = new GameObject("Pilot Light").AddComponent<Receiver>()).transform };
		});
		Host.Frames(10);
		// Assert.Empty on a Transform enumerates its children: no flames exist before input.
		Assert.Empty(flamethrower.transform);
		flamethrower.InputOn();
		Host.Frames(1);
		Transform flame = flamethrower.transform.GetChild(0);
		Assert.Equal(0.5f, flame.GetComponent<SphereCollider>().radius, 2);
		Host.Seconds(1);
		// 8 minus 4 per second for about one second gives about 4, within 3.9 ± 0.1, and a second
		// flame has been fired.
		Assert.True(flamethrower.transform.childCount == 2 && Mathf.Abs(flame.position.x - 3.9f) < 0.1f);
		Assert.InRange(flame.GetComponent<SphereCollider>().radius, 0.88f, 0.92f);
		Host.Seconds(0.3f);
		// Unity's == reports a destroyed object as null.
		Assert.True(flame == null);
		HoldUntil(KeyCode.RightArrow, () => MainController.deathsInLevel > 0, 100);
		Assert.Equal("Burn Effect(Clone)", LastCorpse().parent.name);
		flamethrower.InputOff();
		Host.Seconds(1.3f);
		Assert.Empty(flamethrower.transform);
		// Only the part before '@' is compared. Firing objects go off, on with input and off
		// again, and idle objects do the reverse.
		Assert.Equal(new[] { "Off", "On", "Off" }, firing.got.Select(g => g.Split('@')[0]));
		Assert.Equal(new[] { "On", "Off", "On" }, idle.got.Select(g => g.Split('@')[0]));
	}

	/// <summary>
	/// A source zone, a rail child above it and two stacked plates form a chain: the lower plate
	/// touches the rail and the upper plate, so the upper one finds the source through the lower
	/// one. InputOn enables the source's conductor, line renderer and collider. The knight who
	/// walks in dies, and his body becomes an enabled, kinematic conductor.
	/// </summary>
	[Fact]
	public void ElectricityKillsIntoAConductingBodyAndFlowsThroughConductorsThatTouch()
	{
		KnightController knight = PlayLevel();
		ElectricalController source = null;
		ElectricConductor lower = null, upper = null;
		Host.Build(() =>
		{
			GameObject go = Zone("Electric Source", 3);
			go.AddComponent<Rigidbody>().isKinematic = true;
			go.AddComponent<LineRenderer>();
			go.AddComponent<ElectricConductor>();
			source = go.AddComponent<ElectricalController>();
			Levels.Block("Rail", new Vector3(3, 3, 0), new Vector3(1, 0.2f, 2)).transform.parent = go.transform;
			// Plates at y 3.6 and 4.65 sit on the rail and on each other, close enough that the
			// test expects each pair to count as touching.
			System.Func<float, ElectricConductor> plate = y => Levels.Block("Plate", new Vector3(3, y, 0), new Vector3(0.8f, 1, 0.8f)).AddComponent<Rigidbody>().gameObject.AddComponent<ElectricConductor>();
			lower = plate(3.6f);
			upper = plate(4.65f);
		});
		ElectricConductor current = source.GetComponent<ElectricConductor>();
		Assert.False(current.enabled || source.GetComponent<LineRenderer>().enabled || source.collider.enabled);
		Host.Frames(20);
		// connectedConductors holds GameObjects in a set order, and Assert.Equal compares that
		// order.
		Assert.Equal(new object[] { source.gameObject, upper.gameObject }, lower.connectedConductors.ToArray());
		Assert.Equal(new object[] { lower.gameObject }, upper.connectedConductors.ToArray());
		Assert.True(upper.CheckForSource());
		source.InputOn();
		Assert.True(current.enabled && source.GetComponent<LineRenderer>().enabled && source.collider.enabled);
		HoldUntil(KeyCode.RightArrow, () => MainController.deathsInLevel > 0, 100);
		Assert.True(LastCorpse().GetComponentInChildren<ElectricConductor>().enabled && LastCorpse().rigidbody.isKinematic);
		upper.transform.position += Vector3.up * 2;
		Host.Frames(1);
		Assert.False(upper.CheckForSource());
		Assert.Equal(new object[] { source.gameObject }, lower.connectedConductors.ToArray());
		ElectricConductor body = LastCorpse().GetComponentInChildren<ElectricConductor>();
		upper.transform.position = LastCorpse().position + Vector3.up * 1.5f;	// a plate dropped on the body and lifted off again
		Host.Frames(30);
		// Resting on the body, the plate links only to the body, not through it to the source.
		Assert.Equal(new object[] { body.gameObject }, upper.connectedConductors.ToArray());
		upper.transform.position += Vector3.up * 3;
		Host.Frames(1);
		// Lifting by 3 clears the links on both sides within one frame.
		Assert.Empty(upper.connectedConductors);
		Assert.Empty(body.connectedConductors);
		source.InputOff();
		Assert.False(current.enabled || source.GetComponent<LineRenderer>().enabled || source.collider.enabled);
	}

	/// <summary>
	/// A death in the furnace zone puts the burn effect around the body and sends the outputs On
	/// for a span ending between 4.9 and 5.1 seconds, then Off.
	/// </summary>
	[Fact]
	public void TheFurnaceKillsWithItsEffectAndPowersItsOutputsForItsTime()
	{
		KnightController knight = PlayLevel();
		Receiver output = null;
		Host.Build(() =>
		{
			var controller = Zone("Furnace", 3).AddComponent<FurnaceController>();
			controller.deathEffect = Effect("Burn Effect");
			controller.triggeredObjects = new[] { (output = new GameObject("Lift").AddComponent<Receiver>()).gameObject };
		});
		HoldUntil(KeyCode.RightArrow, () => MainController.deathsInLevel > 0, 100);
		Assert.Equal("Burn Effect(Clone)", LastCorpse().parent.name);
		Host.Seconds(4.9f);
		Assert.True(output.got.Count > 0 && output.got.All(g => g.StartsWith("On@")));
		Host.Seconds(0.2f);
		Assert.StartsWith("Off@", output.got.Last());
	}

	/// <summary>
	/// A spiked wall left of the start kills with a DisintegrateObject effect. One frame later the
	/// body's rigidbodies are kinematic, its colliders are off, each skinned mesh has the single
	/// disintegrate material and three flares sit on it. By 1.5 seconds ash has appeared with
	/// _Position near 0.5, and by 2.1 seconds the body is gone.
	/// </summary>
	[Fact]
	public void AGenericTrapKillsWithItsEffectAndTheBodyDisintegrates()
	{
		KnightController knight = PlayLevel();
		var material = new Material(Shader.Find("Disintegrate")) { name = "Disintegrate" };
		material.SetFloat("_SettleAmount", 1);
		Host.Build(() => Set(Levels.Block("Spiked Wall", new Vector3(-3, 1, 0), new Vector3(1, 2, 4)).AddComponent<GenericTrap>(), "deathEffect", Host.Prefab(() =>
		{
			var effect = new GameObject("Disintegrate").AddComponent<DisintegrateObject>();
			effect.disintegrateMaterial = material;
			effect.flareParticle = Levels.Effect("Flare");
			effect.ashParticle = Host.Prefab(() => new GameObject("Ash", typeof(ParticleSystem)).transform);
			return effect.gameObject;
		})));
		HoldUntil(KeyCode.LeftArrow, () => MainController.deathsInLevel > 0, 100);
		Transform corpse = LastCorpse();
		Host.Frames(1);
		Assert.All(corpse.GetComponentsInChildren<Rigidbody>(), r => Assert.True(r.isKinematic));
		Assert.All(corpse.GetComponentsInChildren<Collider>(), c => Assert.False(c.enabled));
		SkinnedMeshRenderer[] skin = corpse.GetComponentsInChildren<SkinnedMeshRenderer>();
		// Unity names a renderer's own copy of a material with the suffix " (Instance)".
		Assert.All(skin, r => Assert.Equal("Disintegrate (Instance)", r.materials.Single().name));
		Transform[] flares = Object.FindObjectsOfType(typeof(Transform)).Cast<Transform>().Where(t => t.name == "Flare(Clone)").ToArray();
		Assert.Equal(3, flares.Length);
		Assert.All(flares, f => Assert.True(Vector3.Distance(f.position, corpse.position) < 1.5f));	// on the body, not at the origin
		Host.Seconds(1.5f);
		Assert.NotNull(GameObject.Find("Ash(Clone)"));
		Assert.All(skin, r => Assert.Equal(0.5f, r.materials[0].GetFloat("_Position"), 1));
		Host.Seconds(0.6f);
		Assert.True(corpse == null);
	}

	/// <summary>
	/// Burn makes the barrel swell, then explode before 0.55 seconds. The explosion kills the
	/// knight, frees the kinematic crate and pushes it right, spawns the effect and shakes the
	/// camera exactly once. The crate is destroyed within a further second.
	/// </summary>
	[Fact]
	public void ABurningBarrelSwellsBurnsAndPushesWhatIsNearShakesTheCameraAndIsGone()
	{
		KnightController knight = PlayLevel();
		Witness camera = Camera.main.gameObject.AddComponent<Witness>();
		GameObject barrel = null, crate = null;
		Host.Build(() =>
		{
			barrel = Levels.Block("Barrel", new Vector3(3, 0.5f, 0), Vector3.one);
			barrel.AddComponent<ExplosiveController>().explosionEffect = Levels.Effect("Explosion");
			crate = Levels.Block("Crate", new Vector3(5, 0.5f, 0), Vector3.one);
			crate.AddComponent<Rigidbody>().isKinematic = true;
			crate.AddComponent<DestructableObject>();
		});
		barrel.SendMessage("Burn");
		Host.Seconds(0.25f);
		// Both values are rounded to one decimal: √1.22 ≈ 1.10.
		Assert.Equal(Mathf.Sqrt(1.22f), barrel.transform.localScale.x, 1);
		Host.Seconds(0.3f);
		Assert.True(barrel == null);
		Assert.Equal(1, MainController.deathsInLevel);
		Assert.True(!crate.rigidbody.isKinematic && crate.rigidbody.velocity.x > 0);
		Assert.NotNull(GameObject.Find("Explosion(Clone)"));
		Assert.Equal(new[] { "Shake" }, camera.got);
		Host.Seconds(1);
		Assert.True(crate == null);
	}

	/// <summary>
	/// Drop at x 3 kills without a body. Stake at 12 leaves a frozen body attached to its
	/// rigidbody. Acid at 15 destroys a body moved into it. Spines at 19 parent the body to
	/// themselves and send WeightedDown to the dragon.
	/// </summary>
	[Fact]
	public void DeathZonesKillInTheirWaysAcidDestroysBodiesAndDragonSpinesPinTheBody()
	{
		KnightController knight = PlayLevel();
		GameObject stake = null;
		DragonSpines spines = null;
		Witness dragon = null;
		Host.Build(() =>
		{
			Zone("Drop", 3).AddComponent<DeathNoBodyTrigger>();
			(stake = Zone("Stake", 12)).AddComponent<DeathLeaveBodyTrigger>().freezeBody = true;
			stake.AddComponent<Rigidbody>().isKinematic = true;
			Zone("Acid", 15).AddComponent<DestroyBody>();
			dragon = new GameObject("Dragon").AddComponent<Witness>();
			(spines = Levels.Block("Spines", new Vector3(19, 1, 0), Vector3.one).AddComponent<DragonSpines>()).transform.parent = dragon.transform;
		});
		HoldUntil(KeyCode.RightArrow, () => MainController.deathsInLevel == 1, 100);
		Assert.Empty(Object.FindObjectsOfType(typeof(CorpseController)));
		Respawn();
		HoldUntil(KeyCode.LeftArrow, () => MainController.deathsInLevel == 2, 100);
		Transform fallen = LastCorpse();
		// Walking left dies in the level's own hazard, and the body lands between x -7 and -4.
		Assert.InRange(fallen.position.x, -7, -4);
		Respawn();
		// Placing the knight inside the stake zone kills him within two frames.
		knight.transform.position = new Vector3(12, 0, 0);
		Host.Frames(2);
		Assert.Equal(stake.rigidbody, LastCorpse().GetComponent<CorpseController>().GetAttachedTo());
		Respawn();
		// The earlier body, moved into the acid, is destroyed within two frames.
		fallen.position = new Vector3(15, 0.5f, 0);
		Host.Frames(2);
		Assert.True(fallen == null);
		knight.transform.position = new Vector3(19, 0, 0);
		Host.Frames(2);
		Transform pinned = LastCorpse();
		Assert.Equal(spines.transform, pinned.parent);
		Assert.True(pinned.rigidbody.isKinematic && !pinned.rigidbody.useGravity);
		Assert.Equal(new[] { "WeightedDown" }, dragon.got);
		Respawn();
		// After this Respawn the knight still reports IsDying, and the deaths total four: drop,
		// left walk, stake and spines.
		Assert.True(knight.GetComponent<KnightDeaths>().IsDying());
		Assert.Equal(4, MainController.deathsInLevel);
	}
}

// Stands where a camera or a dragon would: notes the messages traps send it.
public class Witness : MonoBehaviour
{
	/// <summary>
	/// Holds names in arrival order, and tests compare the whole list, so an extra Shake would fail
	/// the barrel test. SendMessage reaches the private handlers by name.
	/// </summary>
	public List<string> got = new List<string>();
	void Shake() { got.Add("Shake"); }
	void WeightedDown() { got.Add("WeightedDown"); }
}
