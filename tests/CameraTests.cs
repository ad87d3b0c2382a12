/*
 * Each test builds a small level through Level and runs the game clock with Host frames and
 * seconds. It then checks the camera's transform against worked positions. The fields cam and body
 * are only assigned inside Level's build callback, so a test must call Level before touching them.
 * The focus tests feed waypoints to a CameraFocus and watch GetTarget change. The zone tests place
 * a CameraBounds trigger spanning x 25..35 whose own bounds replace the level's while the knight
 * stands in it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

// The camera follows its target inside the level's bounds, shakes, visits waypoints and takes bounds from zones.
public class CameraTests : GameTest
{
	CameraScrolling cam;
	Rigidbody body;

	// A level whose bounds run x -20..20, y -10..20, its main camera, and a knight: a body tagged Player on the Player layer.
	void Level(Action more = null)
	{
		Host.Build(() =>
		{
			new GameObject("Level").AddComponent<LevelAttributes>().bounds = new Rect(-20, -10, 40, 30);
			cam = new GameObject("Main Camera", typeof(Camera), typeof(CameraScrolling)) { tag = "MainCamera" }.GetComponent<CameraScrolling>();
			body = new GameObject("Knight", typeof(Rigidbody), typeof(BoxCollider), typeof(Controller)) { tag = "Player", layer = 8 }.GetComponent<Rigidbody>();
			body.useGravity = false;
			if (more != null) more();
		});
	}
	Vector3 At { get { return cam.transform.position; } }
	/// <summary>
	/// World x of the viewport's top-right corner at the given depth; with the camera at z -15,
	/// depth 15 lands on the z 0 plane the level lies in.
	/// </summary>
	float RightEdge(float depth) { return cam.camera.ViewportToWorldPoint(new Vector3(1, 1, depth)).x; }
	static void Near(Vector3 want, Vector3 got) { Assert.True((want - got).magnitude < 0.01f, want + " != " + got); }

	[Fact]
	public void ScrollingFollowsItsTargetWithLookAheadInsideTheLevelBounds()
	{
		Level();
		body.GetComponent<Controller>().cameraAttributes.height = 2;
		body.velocity = new Vector3(10, 40, 0);
		// With velocity 10, 40: x is 0 + 0.15·10 = 1.5, under the cap; y is 2 + min(0.15·40 = 6,
		// 3) = 5. No frame runs before the check, so passing true must place the camera at once.
		cam.SetTarget(body.transform, true);
		Near(new Vector3(1.5f, 5, -15), At);	// 15 behind, 2 up, 0.15 of the velocity ahead but at most 3
		body.velocity = Vector3.zero;
		body.position = new Vector3(100, 0, 0);
		Host.Seconds(2);
		Assert.Equal(20f, RightEdge(15), 2);	// shows no further than the level's right edge
		Near(new Vector3(At.x, 2, -15), At);
		// The AudioListener child is expected in the knight's plane, not at the camera's depth of
		// -15.
		Assert.Equal(0f, cam.GetComponentInChildren<AudioListener>().transform.position.z, 2);
		body.position = new Vector3(-100, -100, 0);
		Host.Seconds(3);
		Near(new Vector3(-20, -10, 0), cam.camera.ViewportToWorldPoint(new Vector3(0, 0, 15)));	// nor past its lower left
		// targetLock freezes the camera: a second with the knight back at the origin must leave it
		// where it was.
		cam.targetLock = true;
		Vector3 held = At;
		body.position = Vector3.zero;
		Host.Seconds(1);
		Assert.Equal(held, At);
	}

	[Fact]
	public void LevelCompleteTurnsTheCameraOnTheTargetUntilReset()
	{
		Level();
		// Turned 90 degrees about y, the knight faces +x, so after LevelComplete the camera stands
		// 10 units in front of it looking back along -x.
		body.rotation = Quaternion.Euler(new Vector3(0, 90, 0));
		cam.SetTarget(body.transform, true);
		cam.SendMessage("LevelComplete");
		Host.Seconds(3);
		Near(new Vector3(10, 0, 0), At);
		Near(Vector3.left, cam.transform.forward);
		cam.SendMessage("Reset");
		Host.Seconds(3);
		Near(new Vector3(0, 0, -15), At);
		Near(Vector3.forward, cam.transform.forward);
	}

	[Fact]
	public void ShakeMovesTheCameraSidewaysForShakeLengthAndIgnoresASecondShake()
	{
		Level();
		// Locking the target keeps follow from moving the camera, so any change in position comes
		// from the shake alone; one frame first gives the start position after an update.
		cam.targetLock = true;
		Host.Frames(1);
		Vector3 start = At;
		cam.SendMessage("Shake", ShakeStyle.Horizontal);
		Host.Frames(10);
		Assert.True(cam.shaking);
		Assert.NotEqual(start.x, At.x);
		Assert.Equal(new Vector2(start.y, start.z), new Vector2(At.y, At.z));
		// Sent while the first shake runs; 30 frames after the first call the camera must have
		// stopped shaking and then stay still.
		cam.SendMessage("Shake", ShakeStyle.Horizontal);
		Host.Frames(20);
		Assert.False(cam.shaking);
		Vector3 still = At;
		Host.Frames(10);
		Assert.Equal(still, At);
	}

	static CameraWaypoint Waypoint(string name, float time, bool skippable)
	{
		var w = new GameObject(name).AddComponent<CameraWaypoint>();
		w.timeForFocus = time;
		w.skippable = skippable;
		w.transform.position = new Vector3(5, 0, 0);
		return w;
	}

	[Fact]
	public void FocusVisitsItsWaypointsInTurnThenReturnsToTheKnight()
	{
		CameraWaypoint first = null, second = null;
		Level(() =>
		{
			first = Waypoint("First", 1, false);
			second = Waypoint("Second", 100, true);
			// targets is private, so it is set by reflection inside the build, before any frame
			// runs.
			typeof(CameraFocus).GetField("targets", BindingFlags.NonPublic | BindingFlags.Instance)
				.SetValue(cam.gameObject.AddComponent<CameraFocus>(), new[] { first.transform, second.transform });
		});
		Host.Frames(1);
		Near(new Vector3(5, 0, -1), At);	// snapped to the first
		Host.Tap(KeyCode.Space);
		Assert.True(first);			// not skippable: it waits out its time
		Host.Seconds(1.1f);
		Assert.False(first);
		Assert.Equal(second.transform, cam.GetTarget());
		// The second waypoint waits 100 seconds but is skippable, so Space ends it within two
		// frames and the knight becomes the target again.
		Host.Tap(KeyCode.Space);
		Host.Frames(2);
		Assert.False(second);
		Assert.Equal(body.transform, cam.GetTarget());
	}

	[Fact]
	public void AddedTargetsGoFirstOrLastInTheQueue()
	{
		CameraFocus focus = null;
		CameraWaypoint a = null, b = null, c = null;
		Level(() =>
		{
			focus = cam.gameObject.AddComponent<CameraFocus>();
			a = Waypoint("A", 0.5f, false); b = Waypoint("B", 0.2f, false); c = Waypoint("C", 0.2f, false);
		});
		Host.Frames(1);
		focus.AddTargetToQueue(a.transform);
		focus.AddTargetToQueue(b.transform);
		// AddTargetToStart puts C ahead of A and B, which were appended in that order.
		focus.AddTargetToStart(c.transform);
		var seen = new List<string>();
		// The frame advances in the loop's iterator, so the first sample is taken before any
		// frame; only changes of target name are recorded, and 60 frames must outlast C's, A's and
		// B's 0.2, 0.5 and 0.2 seconds.
		for (int i = 0; i < 60; i++, Host.Frames(1))
			if (seen.Count == 0 || seen[seen.Count - 1] != cam.GetTarget().name) seen.Add(cam.GetTarget().name);
		Assert.Equal(new[] { "C", "A", "B", "Knight" }, seen);
	}

	// A 10 x 10 trigger at x 30 whose bounds reach 20 every way from it.
	static CameraBounds Zone()
	{
		var zone = new GameObject("Zone", typeof(BoxCollider), typeof(CameraBounds)).GetComponent<CameraBounds>();
		((BoxCollider)zone.collider).size = new Vector3(10, 10, 10);
		zone.collider.isTrigger = true;
		zone.transform.position = new Vector3(30, 0, 0);
		zone.SetBounds(new Rect(-20, -20, 40, 40));
		return zone;
	}

	[Fact]
	public void ZoneSetsBoundsAndAttributesWhileTheKnightIsInIt()
	{
		CameraBounds zone = null;
		Level(() =>
		{
			zone = Zone();
			var corpse = new GameObject("Corpse", typeof(Rigidbody), typeof(BoxCollider)) { layer = 9 };
			corpse.transform.position = new Vector3(30, 3, 0);
			corpse.rigidbody.useGravity = false;
		});
		zone.cameraAttributes.distance = 20;
		cam.SetTarget(body.transform, true);
		Host.Seconds(1);
		Near(new Vector3(0, 0, -15), At);	// a corpse in the zone changes nothing
		// x 30 is the zone's centre and its bounds reach x 10..50, so the camera can centre on the
		// knight.
		body.position = new Vector3(30, 0, 0);
		Host.Seconds(2);
		Near(new Vector3(30, 0, -20), At);	// the level's bounds would hold it at x 4.6
		zone.SendMessage("InputOn");		// a zone enabled at start turns off
		Host.Seconds(3);
		Assert.Equal(20f, RightEdge(15), 2);
		zone.SendMessage("InputOff");
		Host.Seconds(2);
		Near(new Vector3(30, 0, -20), At);
		// The trigger spans x 25..35, so x 24 is outside it and both the level's bounds and the
		// default distance of 15 return.
		body.position = new Vector3(24, 0, 0);	// out of the zone
		Host.Seconds(3);
		Assert.Equal(20f, RightEdge(15), 2);
		Assert.Equal(-15f, At.z, 2);
	}

	[Fact]
	public void GradualZoneBlendsItsAttributesByHowFarThroughTheKnightIs()
	{
		CameraBounds zone = null;
		Level(() => zone = Zone());
		zone.SetGradualChange(true);
		zone.cameraAttributes.distance = 10;
		zone.SetEndCameraAttributes(new CameraAttributes { distance = 30 });
		cam.SetTarget(body.transform, true);
		// Gradual change blends distance 10 toward 30 across x 25..35: x 27.5 is a quarter
		// through, 10 + 0.25·20 = 15; x 32.5 is three quarters through, 10 + 0.75·20 = 25.
		body.position = new Vector3(27.5f, 0, 0);
		Host.Seconds(2);
		Assert.Equal(-15f, At.z, 2);
		body.position = new Vector3(32.5f, 0, 0);
		Host.Seconds(2);
		Assert.Equal(-25f, At.z, 2);
	}
}
