// The example's scenes, built in code as the Unity editor would have saved them. Tests build from here too.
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
		controller.spawnPoint = new GameObject("Spawn Point").transform;
		controller.spawnPoint.position = at;
		controller.spawnEffect = Effect("Spawn Effect");
		controller.groundedCastMask = 1 << 0;
		var animation = knight.AddComponent<KnightAnimation>();
		animation.kickoffParticle = animation.skidParticle = animation.footstepParticle = animation.jumpParticle = animation.landingParticle = Effect("Dust");
		Transform rig = Child("KnightBiped", knight.transform, Vector3.zero).transform;
		foreach (string part in new[] { "KnightHead", "KnightArms", "KnightBody", "KnightFeet" })
			Child(part, rig, Vector3.zero).AddComponent<SkinnedMeshRenderer>();
		Child("KnightWeaponDummy", rig, new Vector3(0.5f, 1, 0));
		foreach (float x in new[] { -0.2f, 0.2f })
		{
			GameObject foot = Child("Foot", rig, new Vector3(x, 0.1f, 0));
			var trigger = foot.AddComponent<SphereCollider>();
			trigger.isTrigger = true;
			trigger.radius = 0.15f;
			foot.AddComponent<KnightFootStep>();
			if (x < 0) animation.leftFoot = foot.transform; else animation.rightFoot = foot.transform;
		}
		return controller;
	}

	// A floor button: its trigger is the space over the plate (Ignore Raycast, so the knight's casts pass it), a light, Press/UnPress animations.
	public static ButtonTrigger Button(string name, Vector3 at, bool toggle, params GameObject[] targets)
	{
		GameObject plate = Block(name, at + new Vector3(0, 0.6f, 0), new Vector3(1.5f, 0.6f, 2));
		plate.collider.isTrigger = true;
		plate.layer = IgnoreRaycast;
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

	// Level 1: floor, a step, a ledge to cling to, a hanging ring, a balance log, a button that lifts a gate, the camera, the level's attributes.
	public static KnightController PlayLevel()
	{
		Block("Floor", new Vector3(20, -0.5f, 0), new Vector3(60, 1, 4));
		Block("Step", new Vector3(8, 0.2f, 0), new Vector3(4, 0.4f, 4));
		Block("Ledge", new Vector3(17, 3, 0), new Vector3(2, 1, 4));
		GameObject cling = Block("Cling Point", new Vector3(16, 3.5f, 0), new Vector3(1, 1, 1));
		cling.collider.isTrigger = true;
		cling.layer = IgnoreRaycast;
		cling.AddComponent<ClingableObject>();
		GameObject ring = Block("Hang Ring", new Vector3(24, 5, 0), new Vector3(1, 1, 1));
		ring.collider.isTrigger = true;
		ring.layer = IgnoreRaycast;
		ring.AddComponent<Rigidbody>().isKinematic = true;
		ring.AddComponent<HangableObject>().offset = new Vector3(0, -3, 0);
		Block("Balance Log", new Vector3(32, 0.2f, 0), new Vector3(3, 0.4f, 2)).AddComponent<BalanceObject>();
		MovingPlatform gate = Platform("Gate", new Vector3(42, 2, 0), new Vector3(1, 4, 4), MovingPlatform.PlatformStyle.Toggle, Vector3.zero, new Vector3(0, 4.5f, 0));
		gate.initiallyActive = false;
		Button("Gate Button", new Vector3(38, 0, 0), true, gate.gameObject);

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
		new GameObject("Main Controller").AddComponent<MainController>();
		return Knight(Vector3.zero);
	}
}
