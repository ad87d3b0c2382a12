using UnityEngine;
using System;

/** This script is for putting the camera through waypoints using a queue. */
[AddComponentMenu("Scripts/Camera Scripts/Camera Focus")]
[RequireComponent(typeof(CameraScrolling))]
[Serializable]
public class CameraFocus : MonoBehaviour
{
	/** A reference to the camera script. */
	private CameraScrolling cameraScrolling;

	/** An initial array of transforms that aren't added via the AddTargetToQueue function. */
	[SerializeField]
	private Transform[] targets;
	
	/** The scene graph transform for the Knight character */
	private Transform knight;

	/** The queue of camera waypoints. */
	private UnityScript.Lang.Array targetList;

	/** Find the first target and initialize the target queue with all the initial targets. */
	public virtual void Start ()
	{
		cameraScrolling = (CameraScrolling)GetComponent(typeof(CameraScrolling));
		if(targets.Length > 0)
		{
			MainController.LetterBoxVisible();
			cameraScrolling.SetTarget(targets[0], true);
		}
		targetList = new UnityScript.Lang.Array(targets);
		GameObject knightOb = Util.GetKnight ();
		if (knightOb) {
			knight = knightOb.transform;
		} else {
			knight = null;
		}
	}

	/** If done with current waypoint, get the next waypoint. */
	public virtual void Update ()
	{
		if(targetList == null) {
			Debug.LogWarning("targetList not initialized in CameraFocus.js!");
		} else if(targetList.length <= 0) {
			if(cameraScrolling.GetTarget() == knight)
				return;
			cameraScrolling.SetTarget(knight);
		} else if(!(targetList[0] as Transform) && targetList.length > 1) {
			targetList.Remove(null);
			cameraScrolling.SetTarget(targetList[0] as Transform);
		} else {
			targetList.Remove(null);
		}
	}

	/** Add a waypoint to the front of the queue and put it in focus.
		@param target The transform of the new waypoint to focus on. */
	public virtual void AddTargetToStart(Transform target)
	{
		targetList.Unshift(target);
		cameraScrolling.SetTarget(target);
	}

	/** Add a waypoint to the back of the queue and put it in focus if
		it's the only waypoint in the queue.
		@param target The transform of the new waypoint to add. */
	public virtual void AddTargetToQueue(Transform target)
	{
		int len = targetList.Push(target);
		if(len <= 1)
			cameraScrolling.SetTarget(target);
	}
}
