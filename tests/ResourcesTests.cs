/*
 * Checks what the game draws from its resources: random knight models with a name, skin meshes and
 * a weapon, applied to a hand-built rig; the roster scroll that writes names in and crosses the
 * dead out; and sound clips looked up by name. Models come from KnightSwapping's statics, while
 * the rig and the scroll are built inside Host.Build so they join the scene as a level's objects
 * do.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ResourcesTests : GameTest
{
	/// <summary>
	/// The order matters: it lines up with head, arms, body and legs in the mesh comparison below.
	/// </summary>
	static readonly string[] RigParts = { "KnightHead", "KnightArms", "KnightBody", "KnightFeet" };

	/// <summary>
	/// Builds a bare "Knight" transform with one SkinnedMeshRenderer child per rig part, each
	/// holding an empty mesh, plus a "KnightWeaponDummy" child that has no renderer.
	/// </summary>
	static Transform Rig()
	{
		Transform rig = null;
		Host.Build(() =>
		{
			rig = new GameObject("Knight").transform;
			foreach (string part in RigParts.Concat(new[] { "KnightWeaponDummy" }))
			{
				var go = new GameObject(part);
				go.transform.parent = rig;
				if (part != "KnightWeaponDummy") go.AddComponent<SkinnedMeshRenderer>().sharedMesh = new Mesh();
			}
		});
		return rig;
	}

	[Fact]
	public void EachKnightGetsANameTheSkinsPartsAndAStowedSword()
	{
		// Twenty draws make it all but sure that both genders show up for the two Contains checks.
		var knights = Enumerable.Range(0, 20).Select(i => KnightSwapping.GetRandomModel()).ToArray();
		Assert.All(knights, k => Assert.NotEmpty(k.GetName()));
		Assert.Contains(knights, k => k.GetIsMale());
		Assert.Contains(knights, k => !k.GetIsMale());

		KnightComponents knight = knights[0];
		SkinnedMeshRenderer[] skin = { knight.GetHead(), knight.GetArms(), knight.GetBody(), knight.GetLegs() };
		Assert.Equal(new[] { "KnightBase_Head", "KnightBase_Arms", "KnightBase_Body", "KnightBase_Legs" }, skin.Select(s => s.name));
		Assert.All(skin, s => Assert.Equal("KnightBase", s.transform.parent.name));
		Assert.Equal("Weapon_SwordBase", knight.GetWeaponPrefab().name);

		Transform rig = Rig();
		// GetNextKnight puts the model's meshes into the rig parts found by name, in RigParts
		// order, and hangs a weapon under the dummy.
		KnightSwapping.GetNextKnight(rig, knight);
		Assert.Equal(skin.Select(s => s.name), RigParts.Select(p => rig.Find(p).GetComponent<SkinnedMeshRenderer>().sharedMesh.name));

		Transform dummy = rig.Find("KnightWeaponDummy");
		Assert.Equal(1, dummy.childCount);
		Transform sword = dummy.GetChild(0);
		Assert.Equal("Weapon_SwordBase(Clone)", sword.name);
		Assert.Equal(Vector3.zero, sword.localPosition);
		// The sword is stowed: it sits at the dummy, with its renderer and its collider both off.
		Assert.False(sword.GetComponent<MeshRenderer>().enabled);
		Assert.False(sword.collider.enabled);
	}

	[Fact]
	public void ABadWeaponNameWarnsAndTheKnightGoesUnarmed()
	{
		// The constructor itself logs the warning, before any rig is touched.
		var knight = new KnightComponents("KnightBase", "KnightBase", "KnightBase", "KnightBase", "Weapon_Spoon");
		Assert.Contains("Warning: Weapon name \"Weapon_Spoon\" is invalid.", Host.Logs);
		Transform rig = Rig();
		KnightSwapping.GetNextKnight(rig, knight);
		Assert.Equal(0, rig.Find("KnightWeaponDummy").childCount);
	}

	static ScrollScript Scroll(float lineSpacing)
	{
		ScrollScript scroll = null;
		Host.Build(() =>
		{
			scroll = new GameObject("RosterScroll").AddComponent<ScrollScript>();
			scroll.scrollMeshObject = new GameObject("ScrollMesh", typeof(MeshRenderer));
			scroll.scrollMeshObject.transform.parent = scroll.transform;
			scroll.textPrefab = Host.Prefab(() => new GameObject("Name", typeof(TextMesh), typeof(MeshRenderer), typeof(ScrollItem)));
			scroll.scrawlPrefab = Host.Prefab(() => new GameObject("Scrawl", typeof(MeshRenderer), typeof(ScrollItem)));
			scroll.lineSpacing = lineSpacing;
		});
		// One frame lets the scroll start before anything is written to it.
		Host.Frames(1);
		return scroll;
	}
	/// <summary>
	/// Reads the material's _ScreenXCull value, which the timings below expect to be 0 while an
	/// item is still unwritten and 1 once it is fully shown.
	/// </summary>
	static float Shown(Transform item) { return item.renderer.material.GetFloat("_ScreenXCull"); }

	[Fact]
	public void TheRosterWritesTheNewKnightAndCrossesOutTheDead()
	{
		ScrollScript scroll = Scroll(0.2f);
		Transform mesh = scroll.scrollMeshObject.transform;
		KnightComponents knight = KnightSwapping.GetRandomModel();
		KnightSwapping.WriteName(knight);
		Assert.Equal(1, mesh.childCount);
		Transform name = mesh.GetChild(0);
		Assert.Equal(knight.GetName(), name.GetComponent<TextMesh>().text);
		Host.Seconds(0.4f);
		Assert.Equal(0f, Shown(name));
		Host.Seconds(1.3f);
		Assert.Equal(1f, Shown(name));
		// Writing one name scrolls the mesh's texture; the expected offset is derived from the 0.2
		// line spacing passed to Scroll.
		Assert.Equal(-0.2f / 6, mesh.renderer.material.mainTextureOffset.y, 4);

		KnightSwapping.ScrawlOutName();
		Host.Seconds(1.1f);
		Transform scrawl = mesh.GetChild(1);
		Assert.Equal(1f, Shown(scrawl));
		// The scrawl is the mesh's second child and lies exactly over the name it crosses out.
		Assert.Equal(name.position, scrawl.position);
	}

	[Fact]
	public void NoScrawlBeforeANameAndNamesPastTheEndAreDestroyed()
	{
		ScrollScript scroll = Scroll(2f);
		Transform mesh = scroll.scrollMeshObject.transform;
		// With no name written yet, asking for a scrawl creates no child.
		scroll.AddNewScrawl();
		Host.Frames(2);
		Assert.Equal(0, mesh.childCount);
		// the end is preCurvedSurface + scrollRadius * PI = 4.14 lines down: the third roll (6) takes the first name
		foreach (string n in new[] { "A", "B", "C", "D" }) { scroll.AddNewName(n); Host.Frames(1); }
		// Only A has been destroyed; the other three keep their order as children.
		Assert.Equal(new[] { "B", "C", "D" }, mesh.Cast<Transform>().Select(t => t.GetComponent<TextMesh>().text));
	}

	[Fact]
	public void SoundUtilitiesGivesEveryClipTheGameAsksFor()
	{
		// Each lookup is checked by its clip's name prefix or exact name, or, for the voice, by a
		// nonzero length.
		Assert.NotNull(SoundUtilities.GetInstance());
		Assert.StartsWith("male_", SoundUtilities.GetDeathSound(true).name);
		Assert.StartsWith("female_", SoundUtilities.GetDeathSound(false).name);
		Assert.StartsWith("stone_", SoundUtilities.GetStoneStepSound().name);
		Assert.StartsWith("wood_", SoundUtilities.GetWoodStepSound().name);
		Assert.True(SoundUtilities.GetKnightVoice("falling_scream").length > 0);
		foreach (string n in new[] { "falling_scream_intro", "knight_huh1", "knight_wince", "knight_hey", "knight_surprise", "knight_chuckle" })
			Assert.Equal(n, SoundUtilities.GetCinema(n).name);
		foreach (string n in new[] { "crush_thump", "Impale" })
			Assert.Equal(n, SoundUtilities.GetTrap(n).name);
	}
}
