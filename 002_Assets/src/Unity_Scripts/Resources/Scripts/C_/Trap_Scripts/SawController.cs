/*
 * Spins the object about one local axis, easing between full speed and stop. A shared rate falls
 * from 1 toward 0 each physics step and tracks how far the current spin-up or spin-down has gone.
 * Inputs start or stop the blade and switch its collider to a trigger while running.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Scripts/Trap Scripts/Saw Controller")]

public class SawController : Controller, ITrap
{
	[System.Serializable]
	public enum RotationAxis{X, Y, Z};
	
	private Collider damage;
	public float sawSpeed = 5;
	public float changeRate = 1.0f;
	public bool startAsStopped;
	public RotationAxis rotateAbout = RotationAxis.Z;
	public bool reverseRotation = true;
	
	private bool toggled;		// changing direction state
	private bool rotating;		// full-speed rotation
	private float rate;			// rate of change

	private Transform objTransform;
	
	public virtual void Start ()
	{	
		objTransform = transform;
		damage = collider;
		
		if(startAsStopped)
			StopBlade();
		else
			StartBlade();
	}

	public virtual void FixedUpdate ()
	{
		rate -= changeRate * Time.deltaTime;
		int direction = reverseRotation ? -1 : 1;
		
		Vector3 axis = Vector3.zero;
		// X, Y and Z map to vector indices 0, 1 and 2, giving a unit axis.
		axis[(int)rotateAbout]=1;

		// Mathf.Lerp clamps rate, so once it passes zero the speed holds at its end value:
		// sawSpeed degrees per step when rotating, zero when stopped.
		if(rotating)
			objTransform.Rotate(axis*direction, Mathf.Lerp(sawSpeed * Time.timeScale, 0, rate));
		else
			objTransform.Rotate(axis*direction, Mathf.Lerp(0, sawSpeed * Time.timeScale, rate));
	}
	
	#region start & stop blade
	
	public virtual void StopBlade()
	{
		if(rotating)
			SetRate();
		rotating = false;
		if(damage)
			damage.isTrigger = false;
	}
	
	public virtual void StartBlade()
	{
		if(!rotating)
			SetRate();
		rotating = true;
		if(damage)
			damage.isTrigger = true;
	}
	
	/// <summary>
	/// Mirrors a transition still under way so the speed carries on smoothly. Stopping at rate 0.3
	/// while spinning up (speed 0.7 × sawSpeed) gives rate 0.7, which is still 0.7 × sawSpeed.
	/// </summary>
	public virtual void SetRate()
	{
		if(rate > 0)
			rate = 1 - rate;
		else
			rate = 1;
	}
	#endregion
	
	#region inputs
	public virtual void InputOn()
	{
		if(startAsStopped)
			StartBlade();
		else
			StopBlade();
	}

	public virtual void InputOff()
	{
		if(startAsStopped)
			StopBlade();
		else
			StartBlade();
	}
	#endregion
	
	public virtual void OnTriggerEnter (Collider hit)
	{
		if(!Util.IsKnight(hit) || hit.collider.isTrigger)
			return;
	
		audio.Play();
	}
}
