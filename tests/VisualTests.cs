/*
 * Builds single visual and helper components through Host.Build and checks what they write to
 * materials, transforms, rigidbodies, joints, animation states and drawn gizmos. Make puts each
 * component on a fresh GameObject that already carries the listed types, so a renderer exists
 * before the script under test is added. Some checks run straight after the build, and others
 * after stepping frames or seconds.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class VisualTests : GameTest
{
	/// <summary>
	/// The listed types are added in the GameObject constructor, before T is added.
	/// </summary>
	static T Make<T>(string name, params System.Type[] with) where T : Component
	{
		var go = new GameObject(name, with);
		return go.AddComponent<T>();
	}

	[Fact]
	public void TilingAndCounterSetTheirMaterialsTexture()
	{
		AutoTileLine line = null;
		AutoTileMaterial tile = null;
		CounterNumber digit = null;
		Host.Build(() =>
		{
			line = Make<AutoTileLine>("Rope", typeof(MeshRenderer));
			line.scale = new Vector2(3, 1);
			var wall = new GameObject("Wall");
			wall.transform.localScale = new Vector3(2, 1, 1);
			tile = Make<AutoTileMaterial>("Brick", typeof(MeshRenderer));
			tile.transform.parent = wall.transform;
			tile.transform.localScale = new Vector3(2, 3, 1);
			tile.ScaleToTiles = 0.5f;
			digit = Make<CounterNumber>("Digit", typeof(MeshRenderer));
		});
		Assert.Equal(new Vector2(3, 1), line.renderer.material.GetTextureScale("_MainTex"));
		// Lossy scale is 2·2 by 1·3, which is 4 by 3, and times ScaleToTiles 0.5 gives 2 by 1.5 on
		// both the main and bump maps.
		Assert.Equal(new Vector2(2, 1.5f), tile.renderer.material.GetTextureScale("_MainTex"));
		Assert.Equal(new Vector2(2, 1.5f), tile.renderer.material.GetTextureScale("_BumpMap"));
		digit.SetValue(7);
		// Digit 7 gives offset (0.5, 0.5).
		Assert.Equal(new Vector2(0.5f, 0.5f), digit.renderer.material.mainTextureOffset);
		foreach (int outOfRange in new[] { -1, 10 })
		{
			digit.SetValue(outOfRange);
			// Both -1 and 10 fall back to the same offset, (0.4, 0.4).
			Assert.Equal(new Vector2(0.4f, 0.4f), digit.renderer.material.mainTextureOffset);
		}
	}

	[Fact]
	public void ScrollAndShaderOscillationFollowTime()
	{
		ScrollMaterial scroll = null;
		FabricationShaderOscillateScript fab = null;
		Host.Build(() =>
		{
			scroll = Make<ScrollMaterial>("Lava", typeof(MeshRenderer));
			scroll.offsetPerSecond = new Vector2(0.5f, -1);
			fab = Make<FabricationShaderOscillateScript>("Fabricator", typeof(MeshRenderer));
			fab.speed = 2;
		});
		Host.Seconds(2);
		Vector2 offset = scroll.renderer.material.mainTextureOffset;
		// 0.5 and -1 per second over 2 seconds give 1 and -2.
		Assert.Equal(1f, offset.x, 3);
		Assert.Equal(-2f, offset.y, 3);
		Host.Seconds(0.5f);
		// _Position follows sin(2t)/2 + 0.5, which stays between 0 and 1. The NotEqual rules out a
		// value stuck at the midpoint.
		Assert.Equal(Mathf.Sin(Time.time * 2) / 2 + 0.5f, fab.renderer.material.GetFloat("_Position"), 4);
		Assert.NotEqual(0.5f, fab.renderer.material.GetFloat("_Position"), 2);
	}

	/// <summary>
	/// Once stopped, the system stays while its three particles live and is gone within the next
	/// half second. Its child is unparented and survives.
	/// </summary>
	[Fact]
	public void AutoCleanParticleSystemGoesOnceStoppedAndEmpty()
	{
		ParticleSystem smoke = null;
		var child = new GameObject("Ember");
		Host.Build(() =>
		{
			smoke = Make<ParticleSystem>("Smoke");
			smoke.gameObject.AddComponent<AutoCleanParticleSystem>();
			child.transform.parent = smoke.transform;
		});
		smoke.Emit(3);
		Host.Frames(5);
		smoke.Stop();
		Host.Seconds(0.5f);
		Assert.True(smoke && smoke.particleCount == 3);
		Host.Seconds(0.5f);
		Assert.False(smoke);
		Assert.True(child && child.transform.parent == null);
	}

	/// <summary>
	/// A random rotation about Y keeps up pointing up but changes the rotation. LockToZPlane snaps
	/// z 3 to 0 yet leaves a z of 0.000001 as it is.
	/// </summary>
	[Fact]
	public void RandomizeRotationTurnsAboutItsAxisAndLockToZPlaneFlattens()
	{
		RandomizeInitialRotation spun = null;
		Transform far = null, near = null;
		Host.Build(() =>
		{
			spun = Make<RandomizeInitialRotation>("Gear");
			spun.rotationAxis = RotateAxis.Y;
			far = Make<LockToZPlane>("Crate").transform;
			far.position = new Vector3(1, 2, 3);
			near = Make<LockToZPlane>("Barrel").transform;
			near.position = new Vector3(1, 2, 0.000001f);
		});
		Assert.True(Vector3.Distance(Vector3.up, spun.transform.up) < 1e-4f);
		Assert.NotEqual(Quaternion.identity, spun.transform.rotation);
		Host.Frames(1);
		Assert.Equal(new Vector3(1, 2, 0), far.position);
		Assert.Equal(0.000001f, near.position.z);
	}

	/// <summary>
	/// Two overlapping box links under IgnoreCollisionsInChildren, without gravity, stay at 0 and
	/// 0.5 instead of pushing apart, and both get drag 5. The body under FreezeChildren turns
	/// kinematic and does not fall.
	/// </summary>
	[Fact]
	public void ChildBodiesIgnoreEachOtherOrFreeze()
	{
		Rigidbody a = null, b = null, frozen = null;
		Host.Build(() =>
		{
			var chain = new GameObject("Chain");
			chain.AddComponent<IgnoreCollisionsInChildren>();
			a = Make<Rigidbody>("LinkA", typeof(BoxCollider));
			b = Make<Rigidbody>("LinkB", typeof(BoxCollider));
			a.useGravity = b.useGravity = false;
			b.position = new Vector3(0.5f, 0, 0);
			a.transform.parent = b.transform.parent = chain.transform;
			var pile = new GameObject("Pile");
			pile.AddComponent<FreezeChildren>();
			frozen = Make<Rigidbody>("Limb");
			frozen.transform.parent = pile.transform;
		});
		Host.Frames(10);
		Assert.Equal(Vector3.zero, a.position);
		Assert.Equal(new Vector3(0.5f, 0, 0), b.position);
		Assert.True(a.drag == 5 && b.drag == 5);
		Assert.True(frozen.isKinematic);
		Assert.Equal(Vector3.zero, frozen.position);
	}

	/// <summary>
	/// The anchor's hinge connects to the Link clone spawned at its own position (4, 5, 0). A
	/// prefab with no Rigidbody still spawns but leaves the joint unconnected.
	/// </summary>
	[Fact]
	public void CreateLinkedObjectConnectsItsJointToTheNewBody()
	{
		GameObject link = Host.Prefab(() => new GameObject("Link", typeof(Rigidbody)));
		GameObject plain = Host.Prefab(() => new GameObject("Plain"));
		HingeJoint linked = null, unlinked = null;
		Host.Build(() =>
		{
			linked = Make<HingeJoint>("Anchor", typeof(Rigidbody));
			linked.transform.position = new Vector3(4, 5, 0);
			linked.gameObject.AddComponent<CreateLinkedObject>().objectToCreate = link;
			unlinked = Make<HingeJoint>("Post", typeof(Rigidbody));
			unlinked.gameObject.AddComponent<CreateLinkedObject>().objectToCreate = plain;
		});
		Host.Frames(1);
		Assert.Equal("Link(Clone)", linked.connectedBody.name);
		Assert.Equal(GameObject.Find("Link(Clone)"), linked.connectedBody.gameObject);
		Assert.True(Vector3.Distance(new Vector3(4, 5, 0), linked.connectedBody.position) < 0.1f);
		Assert.Null(unlinked.connectedBody);
		Assert.NotNull(GameObject.Find("Plain(Clone)"));
	}

	/// <summary>
	/// The blade spin loops on layer 2, and the arm rotation runs on layer 1 at speed 0.01. Each
	/// has its rig parts as mixing transforms, with Gear listed after its parent socket.
	/// </summary>
	[Fact]
	public void MiningMachineLayersItsAnimationsAndDrivesTheArmByElevation()
	{
		MiningMachineSetup machine = null;
		Animation anim = null;
		Host.Build(() =>
		{
			machine = Make<MiningMachineSetup>("SawMech", typeof(Animation));
			anim = machine.animation;
			anim["MINE_SawMech_ArmRotate"].length = 4;
			foreach (string part in new[] { "DriveGearA", "DriveGearBSocket", "BladeJoint", "ArmJoint", "ArmWheelSocket" })
				new GameObject("SawMechRig_" + part).transform.parent = machine.transform;
			new GameObject("Gear").transform.parent = machine.transform.Find("SawMechRig_DriveGearBSocket");
		});
		Host.Frames(1);
		AnimationState blade = anim["MINE_SawMech_BladeSpin"], arm = anim["MINE_SawMech_ArmRotate"];
		Assert.True(blade.enabled && arm.enabled);
		Assert.Equal((2, WrapMode.Loop, 1, 0.01f), (blade.layer, blade.wrapMode, arm.layer, arm.speed));
		Assert.Equal(new[] { "SawMechRig_DriveGearA", "SawMechRig_DriveGearBSocket", "Gear", "SawMechRig_BladeJoint" }, blade.mixingTransforms.Select(t => t.name));
		Assert.Equal(new[] { "SawMechRig_ArmJoint", "SawMechRig_ArmWheelSocket" }, arm.mixingTransforms.Select(t => t.name));
		Assert.Equal(0.5f, arm.normalizedTime, 3);
		machine.elevation = 0.8f;
		Host.Frames(1);
		// Elevation 0.8 times the length of 4 set above gives arm time 3.2.
		Assert.Equal(3.2f, arm.time, 3);
	}

	/// <summary>
	/// The icon draws at its own position and each of the three death triggers draws the skull icon
	/// at the origin, four drawings in all. Drawn alone, the bounds give eight lines, including the
	/// left edge.
	/// </summary>
	[Fact]
	public void GizmoHandlersDrawTheirIconsAndBounds()
	{
		GameObject bounds = null;
		Host.Build(() =>
		{
			var icon = Make<RenderGizmoIcon>("Spawn");
			icon.texture = "Spawn.png";
			icon.transform.position = new Vector3(1, 2, 0);
			Make<DeathNoBodyTrigger>("Pit");
			Make<DeathLeaveBodyTrigger>("Spikes");
			Make<DeathDismemberTrigger>("Blades");
			bounds = Make<CameraBounds>("Bounds").gameObject;
		});
		var drawn = Host.DrawGizmos();
		Assert.Equal("Icon (1.0, 2.0, 0.0) Spawn.png", drawn[0]);
		Assert.Equal(3, drawn.Count(d => d == "Icon (0.0, 0.0, 0.0) Skull And Crossbones Icon.tif"));
		Assert.Equal(4, drawn.Count);
		drawn = Host.DrawGizmos(bounds);
		Assert.Contains("Line (-5.0, 5.0, 0.0) (-5.0, -5.0, 0.0)", drawn);
		Assert.Equal(8, drawn.Count);
	}

	[Fact]
	public void VertexColoursFollowWhereAChildMeshSitsInTheBody()
	{
		var range = Make<AssignVertexColourRange>("Body");
		range.colourVariation = 0;
		var part = new GameObject("Part", typeof(MeshRenderer));
		part.transform.parent = range.transform;
		part.transform.localPosition = new Vector3(0, 2, 0);
		var mesh = new Mesh { vertices = new[] { Vector3.zero, Vector3.up } };
		part.AddComponent<MeshFilter>().sharedMesh = mesh;
		Host.Frames(1);
		// With colourVariation 0, colour depends only on height: the part sits at local y 2.
		Assert.Equal(Color.white, mesh.colors[1]);	// the top of the body takes the first colour
	}

	/// <summary>
	/// The death map loaded as level 1 draws one magenta 0.3 sphere at the knight's position.
	/// MoveNext runs SendDeathInformation only up to its first yield.
	/// </summary>
	[Fact] public void ViewDeathsFromDBDrawsTheDeathsOfItsLevel()
	{
		Host.AddLevel("Menu", () => { });
		Host.AddLevel("Mine", () => new GameObject("DeathMap").AddComponent<ViewDeathsFromDB>());
		// Index 1 is Mine, the second level added.
		Host.LoadLevel(1);
		var dead = Loose<KnightDeaths>();
		dead.transform.position = new Vector3(2.5f, -3, 0);
		dead.SendDeathInformation().MoveNext();
		Host.Frames(2);
		Assert.Equal(new[] { "Sphere (2.5, -3.0, 0.0) 0.3" }, Host.DrawGizmos());
		Assert.Equal(Color.magenta, Gizmos.color);
	}
}
