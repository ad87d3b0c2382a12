using System;
using System.Collections;
using UnityEngine;

/** This script is for waypoints that the camera can follow while at a
    boss or on the map. */
[AddComponentMenu("Scripts/Camera Scripts/Camera Waypoint")]
[Serializable]
public class CameraWaypoint : MonoBehaviour
{
	/** The time spent focusing on this waypoint. */
	public float timeForFocus = 5f;
	/** Is the waypoint skippable during a click-through game state? */
	public bool skippable = true;

	/** Focused boolean, waits for camera to focus. */
	private bool focused = false;
	
	/** Camera focus on Waypoint */
	public virtual void CameraFocused()
	{
		focused = true;
		StartCoroutine( WaitAndDestroy() );
	}
	
	public virtual void Update()
	{
		if(!focused || !skippable)
			return;
		if(Input.anyKeyDown) 
			Destroy(gameObject);
	}
	
	/** Wait some amount of time to destroy the game object. */
	public virtual IEnumerator WaitAndDestroy()
	{
		yield return new WaitForSeconds(timeForFocus);
		Destroy(gameObject);
	}
}
