using System;
using System.Collections;

using UnityEngine;

[System.Serializable]
public class Pusher : MonoBehaviour 
{
	/// <summary>
	/// Time captured at start of cycle
	/// </summary>
	private float lastTrigger;
	/// <summary>
	/// If we're in motion
	/// </summary>
	private bool isTriggering = false;
	/// <summary>
	/// Pass in a curve that shows how the object should behave
	/// </summary>
	public AnimationCurve pusherCurve = AnimationCurve.Linear(0, 0, 1, 1);
	/// <summary>
	/// How high the piston moves when activated
	/// </summary>
	public float pusherHeight = 2.0f;
	/// <summary>
	/// The time in seconds of the whole cycle
	/// </summary>
	public float pusherCycleTime = 0.5f;
	/// <summary>
	/// The delay in seconds before the trap actually starts
	/// </summary>
	public float pusherTriggerDelay = 0.3f;
	/// <summary>
	/// The object moved by the pusher
	/// </summary>
	public Rigidbody pusherObject;
	
	public void FixedUpdate()
	{
		if(isTriggering)
		{
			//Start with a hungry Vector
			Vector3 pusherPosition = new Vector3(0, pusherHeight, 0);
			//Scale it along the curve in local space
			pusherPosition = pusherPosition*(pusherCurve.Evaluate((Time.time-lastTrigger)/pusherCycleTime));
			//Map from local to world space and move the rigidbody there
			pusherObject.MovePosition(transform.TransformPoint(pusherPosition));
			if((Time.time-lastTrigger) > pusherCycleTime)
				isTriggering = false;
		}
	}
	
	public IEnumerator OnTriggerEnter (Collider hit)
	{

		if(Util.IsKnightOrCorpse(hit))
		{
			yield return new WaitForSeconds(pusherTriggerDelay);
			if(!isTriggering)
			{
				//Activate the IsTriggering flag to move the object
				isTriggering = true;
				//Log the start time so we can mark progress along the animation curve
				lastTrigger = Time.time;
			}
		}
	}
}
