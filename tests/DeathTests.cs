/*
 * Drive the knight through the playable level built by PlayLevel and check what each way of dying
 * does. The tests cover the death count, the sounds, the knight's disabled parts, the corpse left
 * behind and what Respawn restores. LastCorpse takes the most recent corpse, relying on it coming
 * last in FindObjectsOfType's list.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class DeathTests : GameTest
{
	static Transform LastCorpse() { return Object.FindObjectsOfType(typeof(CorpseController)).Cast<CorpseController>().Last().transform; }

	[Fact]
	public void ADeathCountsSoundsDisarmsAndJumpRespawnsANewKnightAtTheSpawnPoint()
	{
		KnightController knight = PlayLevel();
		Transform mesh = Object.FindObjectOfType<ScrollScript>().scrollMeshObject.transform;
		// The last text on the scroll mesh is the knight's name; a respawn must add a different
		// one.
		string name = mesh.GetChild(mesh.childCount - 1).GetComponent<TextMesh>().text;
		bool male = knight.GetKnightParts().GetIsMale();
		Transform sword = knight.transform.Find("KnightBiped/KnightWeaponDummy").GetChild(0);
		// HoldUntil walks the knight right until it passes x 3, so the death point is known.
		HoldUntil(KeyCode.RightArrow, () => knight.transform.position.x > 3);
		knight.SendMessage("OnDeath");
		Host.Frames(2);
		Assert.Equal(1, MainController.deathsInLevel);
		Assert.StartsWith(male ? "male_death" : "female_death", Host.Played.Last().name);
		Assert.All(knight.GetComponentsInChildren<Renderer>(), r => Assert.False(r.enabled));
		Assert.False(knight.collider.enabled);
		Assert.Null(sword.parent);
		// Input while dead must not move the knight: it stays within x 2.9..3.5.
		Host.Press(KeyCode.RightArrow);
		Host.Frames(10);
		Host.Release(KeyCode.RightArrow);
		Assert.InRange(knight.transform.position.x, 2.9f, 3.5f);
		Respawn();
		Assert.True(Vector3.Distance(knight.transform.position, Vector3.zero) < 0.05f);
		Assert.True(knight.collider.enabled && knight.GetComponentInChildren<SkinnedMeshRenderer>().enabled);
		Assert.NotEqual(name, mesh.GetChild(mesh.childCount - 1).GetComponent<TextMesh>().text);
		// A Scrawl child must sit exactly at the old name's position.
		Assert.Contains(mesh.Cast<Transform>(), t => t.name.StartsWith("Scrawl") && t.position == mesh.Cast<Transform>().First(n => n.GetComponent<TextMesh>() && n.GetComponent<TextMesh>().text == name).position);
		HoldUntil(KeyCode.RightArrow, () => knight.transform.position.x > 37.6f);
		Host.Frames(20);
		Assert.Equal("Checkpoint", knight.spawnPoint.name);
	}

	[Fact]
	public void EachKindOfDeathLeavesItsBody()
	{
		KnightController knight = PlayLevel();
		KnightDeaths deaths = knight.GetComponent<KnightDeaths>();
		// The corpse checked after Burn carries a Receiver, so corpses made from this body must
		// carry the one added here.
		deaths.body.gameObject.AddComponent<Receiver>();
		knight.SendMessage("OnDeathLeaveBody");
		Transform corpse = LastCorpse();
		Assert.True(Vector3.Distance(knight.transform.Find("KnightBiped").position, corpse.Find("KnightBiped").position) < 0.01f);
		Assert.Equal(0, corpse.Find("KnightBiped/KnightWeaponDummy").childCount);
		knight.SendMessage("OnDeath");
		// OnDeathLeaveBody followed by OnDeath counts one death between them.
		Assert.Equal(1, MainController.deathsInLevel);
		Respawn();
		knight.SendMessage("KillAndFreeze");
		Assert.All(LastCorpse().GetComponentsInChildren<Rigidbody>(), r => Assert.True(r.isKinematic));
		Respawn();
		var post = new GameObject("Post").AddComponent<Rigidbody>();
		knight.SendMessage("AttachBody", post.transform);
		Assert.Equal(post, LastCorpse().GetComponent<CorpseController>().GetAttachedTo());
		Respawn();
		knight.SendMessage("Burn");
		Assert.Equal(new[] { "Burn" }, LastCorpse().GetComponent<Receiver>().got);
		Respawn();
		GameObject effect = Host.Prefab(() => new GameObject("Crush Effect", typeof(DeathEffect)));
		knight.SendMessage("KillWithEffect", effect);
		Assert.Equal("Crush Effect(Clone)", LastCorpse().parent.name);
		Respawn();
		// Eat holds the knight in the dying state through a Respawn until AllowRespawn and a frame
		// have passed.
		knight.SendMessage("Eat");
		Respawn();
		Assert.True(deaths.IsDying());
		deaths.AllowRespawn();
		Host.Frames(1);
		Respawn();
		Assert.False(deaths.IsDying());
		// Six deaths: the first pair, then KillAndFreeze, AttachBody, Burn, KillWithEffect and
		// Eat.
		Assert.Equal(6, MainController.deathsInLevel);
		deaths.body = null;		// a knight that leaves no body still dies each way
		foreach (string kind in new[] { "KillAndFreeze", "AttachBody", "Burn", "KillWithEffect" })
		{
			// The cast lets the conditional choose between a Transform and a GameObject argument.
			knight.SendMessage(kind, kind == "AttachBody" ? (object)post.transform : effect);
			Respawn();
		}
		Assert.Equal(10, MainController.deathsInLevel);
	}

	[Fact]
	public void ACorpseIsImpaledDetachedDismemberedAndSleeps()
	{
		KnightController knight = PlayLevel();
		RetractableSpike spike = null;
		Host.Build(() =>
		{
			spike = new GameObject("Spike").AddComponent<RetractableSpike>();
			spike.spikeMeshObject = new GameObject("SpikeMesh").transform;
			spike.spikeMeshObject.parent = spike.transform;
			spike.rigidbody.isKinematic = true;
			spike.transform.position = new Vector3(-3, 1, 0);
		});
		knight.SendMessage("AttachBody", spike.transform);
		CorpseController corpse = LastCorpse().GetComponent<CorpseController>();
		// Each freezable part is pinned by two hinges to the spike's rigidbody.
		Assert.All(corpse.freezableBodies, b => Assert.Equal(2, b.GetComponents<HingeJoint>().Count(j => j.connectedBody == spike.rigidbody)));
		Vector3 at = corpse.transform.position;
		Host.Frames(1);
		Assert.True(Vector3.Distance(at, corpse.transform.position) < 0.5f);	// held by the still spike, not flung
		Rigidbody arm = corpse.freezableBodies[1];
		// A chance of 1 makes Dismember certain for this arm, which then moves to layer 17 and
		// loses both its hinge and its handler's link to the corpse.
		arm.GetComponent<DismemberHandler>().dismembermentChance = 1;
		corpse.BroadcastMessage("Dismember");
		Host.Frames(1);
		Assert.Equal(17, arm.gameObject.layer);
		Assert.DoesNotContain(arm.GetComponents<HingeJoint>(), j => j.connectedBody == corpse.rigidbody);
		Assert.Null(arm.GetComponent<CorpseChildMessageHandler>().parent);
		// Retracting frees every part, and with timeToSleep at 1 the parts sleep after 1.1
		// seconds.
		spike.Retract();
		Host.Frames(1);
		Assert.All(corpse.freezableBodies, b => Assert.Empty(b.GetComponents<HingeJoint>()));
		corpse.timeToSleep = 1;
		Host.Seconds(1.1f);
		Assert.All(corpse.freezableBodies, b => Assert.True(b.IsSleeping()));
	}

	[Fact]
	public void FeetPlayTheGroundsStepsUntilTheKnightDies()
	{
		KnightController knight = PlayLevel();
		Host.Played.Clear();
		Host.Tap(KeyCode.Space);
		Host.Frames(60);
		Assert.Contains(Host.Played, c => c.name == "stone_step1");
		// After TurnOffFootSteps, a jump and 60 frames play no clip at all.
		knight.TurnOffFootSteps();
		Host.Played.Clear();
		Host.Tap(KeyCode.Space);
		Host.Frames(60);
		Assert.Empty(Host.Played);
	}
}
