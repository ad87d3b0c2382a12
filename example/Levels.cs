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
			corpse.AddComponent<AudioSource>();
			var torso = corpse.AddComponent<Rigidbody>();
			var controller = corpse.AddComponent<CorpseController>();
			corpse.AddComponent<ElectricConductor>().enabled = false;
			Transform rig = Child("KnightBiped", corpse.transform, Vector3.zero).transform;
			Rig(rig);
			GameObject collider = Child("BodyCollider", corpse.transform, new Vector3(0, 0.5f, 0));
			collider.AddComponent<BoxCollider>().size = new Vector3(1, 1, 1);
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

	// Level 1: floor, a step, a ledge to cling to, a hanging ring, a balance log, the camera, the level's attributes.
	public static KnightController PlayLevel()
	{
		Block("Floor", new Vector3(20, -0.5f, 0), new Vector3(60, 1, 4)).AddComponent<CollisionSoundEffect>();
		GameObject pit = Block("Pit", new Vector3(-6, 1, 0), new Vector3(2, 2, 4));
		pit.collider.isTrigger = true;
		pit.layer = IgnoreRaycast;
		pit.AddComponent<DeathLeaveBodyTrigger>();
		GameObject checkpoint = Block("Checkpoint", new Vector3(38, 1, 0), new Vector3(1, 2, 4));
		checkpoint.collider.isTrigger = true;
		checkpoint.layer = IgnoreRaycast;
		checkpoint.AddComponent<AudioSource>();
		new GameObject("PedestalRays").transform.parent = checkpoint.transform;
		checkpoint.AddComponent<Checkpoint>();
		Roster();
		Block("Step", new Vector3(8, 0.2f, 0), new Vector3(4, 0.4f, 4));
		Block("Ledge", new Vector3(17, 3, 0), new Vector3(2, 1, 4));
		GameObject cling = Block("Cling Point", new Vector3(16, 3.5f, 0), new Vector3(1, 1, 1));
		cling.collider.isTrigger = true;
		cling.layer = IgnoreRaycast;
		cling.AddComponent<ClingableObject>();
		GameObject ring = Block("Hang Ring", new Vector3(24, 5, 0), new Vector3(1, 3, 1));
		ring.collider.isTrigger = true;
		ring.layer = IgnoreRaycast;
		ring.AddComponent<Rigidbody>().isKinematic = true;
		ring.AddComponent<HangableObject>().offset = new Vector3(0, -3, 0);
		Block("Balance Log", new Vector3(32, 0.2f, 0), new Vector3(6, 0.4f, 2)).AddComponent<BalanceObject>();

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
