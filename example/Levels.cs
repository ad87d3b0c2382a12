// The example's scenes, built in code as the Unity editor would have saved them. Tests build from here too.
using System.Linq;
using UnityEngine;

public static class Levels
{
	public static readonly int Player = LayerMask.NameToLayer("Player"), IgnoreRaycast = LayerMask.NameToLayer("Ignore Raycast");

	public static GameObject Block(string name, Vector3 center, Vector3 size)
	{
		var go = new GameObject(name);
		go.transform.position = center;
		go.AddComponent<BoxCollider>().size = size;
		return go;
	}

	// A trigger zone, on Ignore Raycast so the knight's ground and wall casts pass through it.
	public static GameObject Zone(string name, Vector3 center, Vector3 size)
	{
		GameObject zone = Block(name, center, size);
		zone.collider.isTrigger = true;
		zone.layer = IgnoreRaycast;
		return zone;
	}

	// An effect prefab: a plain object that its instances stand for.
	public static Transform Effect(string name) { return Host.Prefab(() => new GameObject(name).transform); }

	static GameObject Child(string name, Transform parent, Vector3 localPosition)
	{
		var go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.localPosition = localPosition;
		go.layer = Player;
		return go;
	}

	// The player: the knight with its rig, renderers, weapon dummy and feet, standing at its spawn point.
	public static KnightController Knight(Vector3 at)
	{
		var knight = new GameObject("Knight");
		knight.tag = "Player";
		knight.layer = Player;
		knight.transform.position = at;
		knight.AddComponent<AudioSource>();
		knight.AddComponent<Animator>();
		var capsule = knight.AddComponent<CapsuleCollider>();
		capsule.center = new Vector3(0, 1, 0);
		var controller = knight.AddComponent<KnightController>();
		var deaths = knight.GetComponent<KnightDeaths>();
		deaths.activeColliders = new Collider[] { capsule };
		deaths.body = Corpse();
		controller.spawnPoint = new GameObject("Spawn Point").transform;
		controller.spawnPoint.position = at;
		controller.spawnEffect = Effect("Spawn Effect");
		controller.groundedCastMask = 1 << 0;
		var animation = knight.AddComponent<KnightAnimation>();
		animation.kickoffParticle = animation.skidParticle = animation.footstepParticle = animation.jumpParticle = animation.landingParticle = Effect("Dust");
		Transform rig = Child("KnightBiped", knight.transform, Vector3.zero).transform;
		Rig(rig);
		foreach (float x in new[] { -0.2f, 0.2f })
		{
			GameObject foot = Child("Foot", rig, new Vector3(x, 0.1f, 0));
			foot.layer = IgnoreRaycast;	// a foot is not the knight to the triggers it enters
			var trigger = foot.AddComponent<SphereCollider>();
			trigger.isTrigger = true;
			trigger.radius = 0.15f;
			foot.AddComponent<KnightFootStep>();
			if (x < 0) animation.leftFoot = foot.transform; else animation.rightFoot = foot.transform;
		}
		return controller;
	}

	static void Rig(Transform rig)
	{
		foreach (string part in new[] { "KnightHead", "KnightArms", "KnightBody", "KnightFeet" })
			Child(part, rig, Vector3.zero).AddComponent<SkinnedMeshRenderer>();
		Child("KnightWeaponDummy", rig, new Vector3(0.5f, 1, 0));
	}

	// The dead knight's body (KnightDeaths.body): a ragdoll of a torso and an arm that can come off.
	public static Transform Corpse()
	{
		return Host.Prefab(() =>
		{
			int body = LayerMask.NameToLayer("Body");
			var corpse = new GameObject("Corpse");
			corpse.layer = body;
			corpse.tag = "Bodies";
			corpse.AddComponent<AudioSource>();
			var torso = corpse.AddComponent<Rigidbody>();
			var controller = corpse.AddComponent<CorpseController>();
			// on a child of its own: collision messages reach disabled scripts, and a conductor on the body electrocutes a knight touching it
			Child("Conductor", corpse.transform, Vector3.zero).AddComponent<ElectricConductor>().enabled = false;
			Transform rig = Child("KnightBiped", corpse.transform, Vector3.zero).transform;
			Rig(rig);
			GameObject collider = Child("BodyCollider", corpse.transform, new Vector3(0, 0.5f, 0));
			collider.AddComponent<BoxCollider>().size = new Vector3(1, 1, 1);
			collider.AddComponent<CorpseChildMessageHandler>().parent = corpse.transform;
			GameObject cling = Child("ClingPoint", corpse.transform, new Vector3(0, 1, 0));
			cling.AddComponent<SphereCollider>().isTrigger = true;
			cling.AddComponent<ClingableObject>();
			GameObject arm = Child("Bip001 L UpperArm", rig, new Vector3(0.6f, 0.8f, 0));
			arm.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.2f, 0.2f);
			arm.AddComponent<HingeJoint>().connectedBody = torso;
			arm.AddComponent<DismemberHandler>();
			arm.AddComponent<CorpseChildMessageHandler>().parent = corpse.transform;
			foreach (Transform t in corpse.GetComponentsInChildren<Transform>()) t.gameObject.layer = body;
			controller.freezableBodies = new[] { torso, arm.rigidbody };
			return corpse.transform;
		});
	}

	// A spinning saw blade: a trigger while it runs, it plays its sound at a knight and dismembers what stays in it.
	public static SawController Saw(Vector3 at)
	{
		var saw = new GameObject("Saw");
		saw.transform.position = at;
		saw.AddComponent<SphereCollider>().radius = 1.5f;
		saw.AddComponent<AudioSource>().clip = new AudioClip { name = "Saw", length = 1 };
		saw.AddComponent<DeathDismemberTrigger>();
		return saw.AddComponent<SawController>();
	}

	// The roster of knights: a scroll that writes each new knight's name and crosses out the dead.
	public static ScrollScript Roster()
	{
		var scroll = new GameObject("RosterScroll").AddComponent<ScrollScript>();
		scroll.scrollMeshObject = new GameObject("ScrollMesh", typeof(MeshRenderer));
		scroll.scrollMeshObject.transform.parent = scroll.transform;
		scroll.textPrefab = Host.Prefab(() => new GameObject("Name", typeof(TextMesh), typeof(MeshRenderer), typeof(ScrollItem)));
		scroll.scrawlPrefab = Host.Prefab(() => new GameObject("Scrawl", typeof(MeshRenderer), typeof(ScrollItem)));
		scroll.lineSpacing = 0.2f;
		return scroll;
	}

	// A floor button: its trigger is the space over the plate (Ignore Raycast, so the knight's casts pass it), a light, Press/UnPress animations.
	public static ButtonTrigger Button(string name, Vector3 at, bool toggle, params GameObject[] targets)
	{
		GameObject plate = Zone(name, at + new Vector3(0, 0.6f, 0), new Vector3(1.5f, 0.6f, 2));
		plate.AddComponent<Animation>();
		var button = plate.AddComponent<ButtonTrigger>();
		button.attachedLight = new GameObject(name + " Light", typeof(Light));
		button.attachedLight.transform.parent = plate.transform;
		button.toggle = toggle;
		button.triggeredObjects = targets;
		return button;
	}

	// A moving platform (kinematic) whose spline runs through path, given from its center. The Spline goes on first:
	// it takes its SplineNode children in its Awake, before MovingPlatform's Awake moves them out from under the platform.
	public static MovingPlatform Platform(string name, Vector3 center, Vector3 size, MovingPlatform.PlatformStyle style, params Vector3[] path)
	{
		GameObject go = Block(name, center, size);
		go.AddComponent<Spline>();
		var platform = go.AddComponent<MovingPlatform>();
		platform.rigidbody.isKinematic = true;
		platform.style = style;
		platform.traversalTime = 1;
		foreach (Vector3 point in path)
		{
			Transform node = new GameObject(name + " Node", typeof(SplineNode)).transform;
			node.parent = go.transform;
			node.localPosition = point;
		}
		return platform;
	}

	// Level 1: floor, a step, a ledge to cling to, a hanging ring, a balance log, a button that lifts a gate, the camera, the level's attributes;
	// left of the pit, a saw set in the end wall.
	public static KnightController PlayLevel()
	{
		Block("Floor", new Vector3(20, -0.5f, 0), new Vector3(60, 1, 4)).AddComponent<CollisionSoundEffect>();
		Block("End Wall", new Vector3(-10.5f, 4, 0), new Vector3(1, 10, 4));
		Saw(new Vector3(-9.5f, 1.5f, 0));
		GameObject pit = Zone("Pit", new Vector3(-6, 1, 0), new Vector3(2, 2, 4));
		pit.AddComponent<DeathLeaveBodyTrigger>();
		GameObject checkpoint = Zone("Checkpoint", new Vector3(38, 1, 0), new Vector3(1, 2, 4));
		checkpoint.AddComponent<AudioSource>();
		new GameObject("PedestalRays").transform.parent = checkpoint.transform;
		checkpoint.AddComponent<Checkpoint>();
		Roster();
		Block("Step", new Vector3(8, 0.2f, 0), new Vector3(4, 0.4f, 4));
		Block("Ledge", new Vector3(17, 3, 0), new Vector3(2, 1, 4));
		GameObject cling = Zone("Cling Point", new Vector3(16, 3.5f, 0), new Vector3(1, 1, 1));
		cling.AddComponent<ClingableObject>();
		GameObject ring = Zone("Hang Ring", new Vector3(24, 5, 0), new Vector3(1, 3, 1));
		ring.AddComponent<Rigidbody>().isKinematic = true;
		ring.AddComponent<HangableObject>().offset = new Vector3(0, -3, 0);
		Block("Balance Log", new Vector3(32, 0.2f, 0), new Vector3(6, 0.4f, 2)).AddComponent<BalanceObject>();
		MovingPlatform gate = Platform("Gate", new Vector3(43, 2, 0), new Vector3(1, 4, 4), MovingPlatform.PlatformStyle.Toggle, Vector3.zero, new Vector3(0, 4.5f, 0));
		gate.initiallyActive = false;
		Button("Gate Button", new Vector3(40.5f, 0, 0), true, gate.gameObject);

		var attributes = new GameObject("Level Attributes").AddComponent<LevelAttributes>();
		attributes.gameObject.AddComponent<AudioSource>();
		attributes.bounds = new Rect(-10, -5, 60, 30);
		attributes.parDeaths = 3;
		attributes.parTime = 60;
		var camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.transform.position = new Vector3(0, 5, -15);
		camera.AddComponent<Camera>();
		camera.AddComponent<CameraFocus>();
		Controller();
		Goal(new Vector3(46, 2, 0));
		return Knight(Vector3.zero);
	}

	// The main controller, as a level opened on its own carries it; the one kept from an earlier level stays alone.
	// It carries TakeScreenshot, so F9 works in every level it lives through.
	public static MainController Controller()
	{
		var found = (MainController)Object.FindObjectOfType(typeof(MainController));
		if (found) return found;
		var controller = new GameObject("Main Controller").AddComponent<MainController>();
		controller.audio.clip = new AudioClip { name = "Music", length = 120 };
		controller.audio.loop = true;
		controller.gameObject.AddComponent<TakeScreenshot>();
		return controller;
	}

	static GameObject MainCamera(Vector3 at)
	{
		var camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.transform.position = at;
		camera.AddComponent<Camera>();
		return camera;
	}

	static LevelAttributes Attributes(Rect bounds, int parDeaths, int parTime)
	{
		var attributes = new GameObject("Level Attributes").AddComponent<LevelAttributes>();
		attributes.gameObject.AddComponent<AudioSource>().clip = new AudioClip { name = "Level Music", length = 120 };
		attributes.bounds = bounds;
		attributes.parDeaths = parDeaths;
		attributes.parTime = parTime;
		return attributes;
	}

	static Transform Marker(string name, Vector3 at)
	{
		var go = new GameObject(name);
		go.transform.position = at;
		return go.transform;
	}

	static GameObject Part(string name, Transform parent, Vector3 localPosition)
	{
		var go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.localPosition = localPosition;
		return go;
	}

	// Level 0: the intro. Two knights look on as a body falls, the flamethrower fires, the title lights up, dust flies;
	// then the menu. The level carries the main controller with its music, as the others do; IntroEventScript finds it.
	public static IntroEventScript Intro()
	{
		var intro = new GameObject("Intro Event").AddComponent<IntroEventScript>();
		Block("Floor", new Vector3(0, -0.5f, 0), new Vector3(30, 1, 4));
		LevelAttributes attributes = Attributes(new Rect(-15, -5, 30, 20), 0, 0);
		MainCamera(new Vector3(0, 3, -12)).AddComponent<CameraScrolling>();
		Controller();
		intro.levelAttributes = attributes.transform;
		intro.knight1 = Marker("Knight 1", new Vector3(-4, 0, 0));
		intro.knight2 = Marker("Knight 2", new Vector3(4, 0, 0));
		intro.knight1.gameObject.AddComponent<Animator>();
		intro.knight2.gameObject.AddComponent<Animator>();
		intro.bodySpawn = Marker("Body Spawn", new Vector3(0, 10, 0));
		intro.bodyPrefab = Host.Prefab(() =>
		{
			var body = new GameObject("Falling Body");
			body.AddComponent<BoxCollider>().size = new Vector3(0.5f, 1.8f, 0.5f);
			body.AddComponent<Rigidbody>();
			return body.transform;
		});
		var flamethrower = Marker("Flamethrower", new Vector3(8, 1, 0)).gameObject.AddComponent<FlamethrowerController>();
		flamethrower.transform.rotation = Quaternion.LookRotation(Vector3.left);
		flamethrower.projectile = Host.Prefab(() => new GameObject("Flame").AddComponent<FlamethrowerProjectileController>().transform);
		intro.flamethrower = flamethrower.transform;
		intro.text = Marker("Title", new Vector3(0, 5, 0));
		intro.text.gameObject.AddComponent<TextMesh>().text = "Life Goes On";
		intro.text.gameObject.AddComponent<Light>().intensity = 0;
		var lightUp = intro.text.gameObject.AddComponent<LightSwitch>();
		lightUp.colourA = lightUp.colourB = Color.white;
		lightUp.intensityB = 1;
		lightUp.rangeA = lightUp.rangeB = 10;
		intro.dust = Effect("Dust");
		intro.dustTarget = Marker("Dust Target", new Vector3(0, 0, 0));
		return intro;
	}

	// The goal of level 1: NextLevelLoader's trigger, which opens the victory screen.
	public static NextLevelLoader Goal(Vector3 at)
	{
		GameObject goal = Zone("Goal", at, new Vector3(2, 4, 4));
		goal.AddComponent<AudioSource>().clip = new AudioClip { name = "Fanfare", length = 2 };
		var loader = goal.AddComponent<NextLevelLoader>();
		loader.grabEffect = Effect("Grab Effect");
		loader.timeDilation = new AnimationCurve(new Keyframe(0, 1), new Keyframe(0.5f, 0.2f), new Keyframe(1, 1));
		loader.timeDilationDuration = 1.5f;
		loader.victoryObject = VictoryScreen();
		loader.victoryObjectPosition = at + new Vector3(0, 2, -6);
		return loader;
	}

	// The victory screen prefab: a key press starts the death counter on its digit wheels; once counted, the summary
	// (deaths, par deaths, time, par time) opens the level-complete menu; a flavour line; the cart is loaded with bodies.
	public static GameObject VictoryScreen()
	{
		return Host.Prefab(() =>
		{
			var screen = new GameObject("Victory Screen");
			screen.AddComponent<InputOnAnyKey>();
			var counter = screen.AddComponent<DeathCounterScript>();
			counter.numberObject = new GameObject("Number");
			counter.numberObject.AddComponent<MeshRenderer>();
			counter.numberObject.AddComponent<CounterNumber>();
			counter.digitObjects = new[] { "Ones", "Tens" }.Select((name, i) => Part(name, screen.transform, new Vector3(1 - i, 0, 0)).AddComponent<DeathCounterWheelScript>()).ToArray();
			var summary = Part("Summary", screen.transform, new Vector3(0, -1, 0)).AddComponent<VictorySummaryTextScript>();
			TextMesh[] texts = new[] { "Deaths", "Par Deaths", "Time", "Par Time" }.Select((name, i) => Part(name, summary.transform, new Vector3(0, -i * 0.5f, 0)).AddComponent<TextMesh>()).ToArray();
			summary.deathCountObject = texts[0]; summary.deathParCountObject = texts[1]; summary.timeObject = texts[2]; summary.timeParObject = texts[3];
			counter.finishedObjects = new[] { summary.gameObject };
			var flavour = Part("Flavour", screen.transform, new Vector3(0, -3, 0)).AddComponent<VictoryFlavourTextScript>();
			flavour.leadingText = Part("Leading", flavour.transform, Vector3.zero).AddComponent<TextMesh>();
			flavour.trailingText = Part("Trailing", flavour.transform, new Vector3(0, -0.5f, 0)).AddComponent<TextMesh>();
			GameObject cart = Part("Cart", screen.transform, new Vector3(3, -2, 0));
			cart.AddComponent<Animator>();
			cart.AddComponent<CartKnightScript>().bodyTargetName = "Body Slot";
			Transform corpse = Effect("Corpse");
			for (int i = 0; i < 5; i++)
			{
				var slot = Part("Body Slot", cart.transform, new Vector3(i * 0.3f, 0.5f, 0)).AddComponent<ObjSpawner>();
				slot.objectTemplate = corpse;
				slot.startAsActive = false;
				slot.maxSpawned = 1;
				slot.spawnDelay = 0;
				slot.useThisObjectAsParent = true;
			}
			return screen;
		});
	}

	// The last level: the credits. Walking into the trigger starts the finale: ghost knights in the knight's skin,
	// crushers that speed up and slam, the fade, the call to action, and back to the menu.
	public static CreditsFinale Credits()
	{
		Block("Floor", new Vector3(0, -0.5f, 0), new Vector3(40, 1, 4));
		Attributes(new Rect(-20, -5, 40, 20), 0, 0);
		MainCamera(new Vector3(0, 5, -15)).AddComponent<CameraFocus>();
		Controller();
		var finale = new GameObject("Credits Finale").AddComponent<CreditsFinale>();
		Transform ghost = Host.Prefab(() =>
		{
			var go = new GameObject("Ghost Knight");
			go.layer = Player;
			Transform rig = Child("KnightBiped", go.transform, Vector3.zero).transform;
			foreach (string part in new[] { "KnightHead", "KnightArms", "KnightBody", "KnightFeet" })
				Child(part, rig, Vector3.zero).AddComponent<SkinnedMeshRenderer>().enabled = false;
			return go.transform;
		});
		finale.initialEntries = new[] { 4, 6 }.Select(x => new CreditsFinale.CreationEntry { prefab = ghost, spawnPoint = Marker("Ghost Point", new Vector3(x, 0, 0)) }).ToArray();
		finale.upliftEntries = new[] { 8 }.Select(x => new CreditsFinale.CreationEntry { prefab = ghost, spawnPoint = Marker("Uplift Point", new Vector3(x, 0, 0)) }).ToArray();
		finale.crushers = new[] { 4, 6, 8 }.Select(x =>
		{
			GameObject crusher = Block("Crusher", new Vector3(x, 6, 0), new Vector3(1.5f, 1, 2));
			var controller = crusher.AddComponent<OldCrusherController>();
			controller.crusherStyle = OldCrusherController.CrusherStyle.OncePerInput;
			controller.restPoint = Marker("Crusher Rest", new Vector3(x, 6, 0)).gameObject;
			controller.crushPoint = Marker("Crusher Floor", new Vector3(x, 0.5f, 0)).gameObject;
			controller.impactEffect = Effect("Crush Dust");
			return crusher.transform;
		}).ToArray();
		GameObject trigger = Zone("Finale Trigger", new Vector3(0, 1, 0), new Vector3(1, 2, 4));
		var start = trigger.AddComponent<TriggerController>();
		start.triggeredObjects = new[] { finale.gameObject };
		start.fireOnce = true;
		Knight(new Vector3(-10, 0, 0));
		return finale;
	}
}
