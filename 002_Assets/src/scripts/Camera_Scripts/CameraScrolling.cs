using System;
using System.Collections;
using UnityEngine;

/** This script controls position attributes of the camera. */
[AddComponentMenu("Scripts/Camera Scripts/Camera Scrolling")]
[Serializable]
public class CameraScrolling : MonoBehaviour
{

	/** The target in focus. */
	private Transform target;
	/** The speed at which to follow the target. */
	private float followSpeed = 4;
	/** The filled in level attributes. */
	private LevelAttributes levelAttributes;
	/** The position of the maximum bounds of the level area. */
	private Rect levelBounds;
	/** The individual bounds of a specific level event. */
	private Rect bounds;
	/** Lock the camera's movement if true. */
	public bool targetLock = false;
	/** The attributes of the camera, including how much relevant attributes shift over to the target. */
	private CameraAttributes cameraAttributes;
	/** The listener child object for the camera. */
	private GameObject listener;
	private RigidbodyInterpolation savedInterpolationSetting = RigidbodyInterpolation.None;

	/** The initial position of the camera at level load. */
	private Vector3 startPosition;

	/** Is the camera in the gem focus position? */
	private bool gemFocus = false;
	
	public bool shaking = false;
	/** The amplitude coefficient of the shaking. ie. how much larger are we going to shake than normal */
	public float amplitude = 4;
	/** The frequency coefficient of the shaking. ie, how much more frequently are we going to shake? */
	public float frequency = 20;
	/** The length of the shaking attack on the camera, in seconds */
	public float shakeLength = 0.5f;

	public virtual void Awake()
	{
		levelAttributes = LevelAttributes.GetInstance ();
		levelBounds = levelAttributes.GetBounds ();
		// Event bounds start as the full level bounds. ResetBounds returns them to these.
		bounds = levelBounds;

		//Make a new audio listener and attach it to the camera
		listener = new GameObject ("Audio Listener", typeof(AudioListener));
		listener.transform.parent = transform;
		listener.transform.localPosition = Vector3.zero;
		
	}

	/** Save the initial position of the camera. */
	public virtual void Start ()
	{
		startPosition = transform.position;
	}
	
	/** Camera shake function that usually lasts for about 0.5 to 1.0 seconds
		@param direction The direction to shake the camera in. */
	public virtual IEnumerator Shake(ShakeStyle direction)
	{
		// Only one shake runs at a time. The flag is cleared once ShakerFunction ends.
		if(shaking)
			yield break;
		shaking = true;
		// With no target, LateUpdate drifts toward startPosition. Refreshing it keeps the camera
		// from being pulled back to where it was at level load.
		if(!target)
			startPosition = transform.position;
		yield return StartCoroutine("ShakerFunction", direction);
		shaking = false;
	}

	/** Switch the camera into the gem focus position when the level is complete. */
	public virtual void LevelComplete()
	{
		gemFocus = true;
	}

	/** Leave the gem focus position. */
	public virtual void Reset()
	{
		gemFocus = false;
	}
	
	/** Do all the calculations for Camera shaking
	 	@param direction The direction to shake the camera in */
	public virtual IEnumerator ShakerFunction(ShakeStyle direction)
	{
		float shakeAmount = frequency;
		float shakeSize = amplitude;
		
		//How much we should reduce our value every frame for the duration given.
		float freqReduce = frequency / (shakeLength / Time.deltaTime);
		float ampReduce = amplitude / (shakeLength / Time.deltaTime);


		while (shakeAmount > 0)
		{
			// The cosine of shakeAmount times pi changes sign as shakeAmount falls, so the camera
			// swings back and forth. At amplitude 4 one step moves it at most 0.4 units.
			float dirShift = shakeSize * Mathf.Cos(shakeAmount*(float)Math.PI) * 0.1f; 
			if(direction == ShakeStyle.Horizontal)
				transform.Translate(dirShift, 0, 0);
			else if(direction == ShakeStyle.Vertical)
				transform.Translate(0, dirShift, 0);
			else
				transform.Translate(dirShift * UnityEngine.Random.Range(-1,2), dirShift * UnityEngine.Random.Range(-1,2), 0);
			
			shakeAmount -= freqReduce;
			shakeSize -= ampReduce;
			yield return new WaitForEndOfFrame();
		}
	}

	/** Set a new target for the camera to focus on.
		@param newTarget The new target to focus on.
		@param snap Do we want the camera to snap to the position or gradually transition? */
	public virtual void SetTarget(Transform newTarget, bool snap)
	{
		// Returning early for the same target keeps Interpolate from being saved over the
		// rigidbody's own setting.
		if(target == newTarget)
			return;
		Rigidbody rigidbody;
		// The old target's own interpolation setting is restored before the camera moves on.
		if(target)
		{
			rigidbody = (Rigidbody)target.GetComponent(typeof(Rigidbody));
			if(rigidbody)
				rigidbody.interpolation = savedInterpolationSetting;
		}
		
		target = newTarget;
		
		if(target)
		{
			cameraAttributes = GetTargetCameraAttributes(target);
			
			rigidbody = (Rigidbody)target.GetComponent(typeof(Rigidbody));
			if(rigidbody)
			{
				savedInterpolationSetting = rigidbody.interpolation;
				// Interpolation lets the followed body move smoothly between physics steps.
				rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
			}
			
			target.SendMessage("CameraFocused", SendMessageOptions.DontRequireReceiver);
		}
		// The snap runs after the new attributes are set, so the goal uses them.
		if(snap)
			transform.position = GetGoalPosition();
	}

	/** Set a new target for the camera to focus on,
		this function transitions to the new position
		gradually.
		@param newTarget The new target to focus on. */
	public virtual void SetTarget(Transform newTarget)
	{
		SetTarget(newTarget, false);	
	}

	/** Return the main camera's current target. */
	public virtual Transform GetTarget()
	{
		return target;
	}
	
	/** Apply the scrolling position to the camera. */
	public virtual void LateUpdate ()
	{
		//If the animation or end game trigger is occurring, do nothing.
		if(targetLock)
			return;
		
		//Find the goal position
		Vector3 goalPosition = GetGoalPosition();
		
		//transition towards target position smoothly using linear interpolation
		transform.position = Vector3.Lerp(transform.position, goalPosition, Time.deltaTime * followSpeed);
		
		//If in gem focus, transition to rotation towards gem focus position
		if(gemFocus)
		{
			transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(-target.forward), Time.deltaTime * followSpeed);
		}
		else
		{
			if(!transform.rotation.Equals(Quaternion.identity)) //Slerp turns into 'NaN' if the quaternion after Lerp is (0,0,0,0). Not desired in this case.
			{
				transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.identity, Time.deltaTime * followSpeed);
			}
			
			//Correct the listener to the right distance based on the camera's position
			float updatedDistance = -1*transform.position.z;
			listener.transform.localPosition = new Vector3(listener.transform.localPosition.x, listener.transform.localPosition.y, updatedDistance);
		}
	}

	/** Return the goal of the camera's position to focus on as a Vector3 */
	public virtual Vector3 GetGoalPosition()
	{
		Vector3 goalPosition;
		
		//If no target return starting position
		if(!target)
			goalPosition = startPosition;
		//If gem focus return go to special gem position
		else if(gemFocus)
			goalPosition = GetGemFocusPosition();
		else // target exists but no gem focus
		{
			float heightVal = 0;
			float distanceVal = 1f;
			float velocityLookAheadVal = 0;
			Vector2 maxLookAheadVal = new Vector2(0,0);
			
			if (cameraAttributes != null)
			{
				heightVal = cameraAttributes.height;
				distanceVal = cameraAttributes.distance;
				velocityLookAheadVal = cameraAttributes.velocityLookAhead;
				maxLookAheadVal = cameraAttributes.maxLookAhead;
				
				// Attributes overwrite followSpeed here, and the value stays after the attributes
				// are cleared.
				followSpeed = cameraAttributes.followSpeed;
			}	
				
			// Goal object position is target position + height + distance away from target.
			Vector3 startVal = target.position + new Vector3(0, heightVal, -distanceVal);
			Vector3 velocity = Vector3.zero;
			Rigidbody rbody = (Rigidbody)target.GetComponent(typeof(Rigidbody));
			//Exists if the knight is running with its real physics controller
			if(rbody)
				velocity = rbody.velocity;
			// If both components are present, the controller's velocity replaces the rigidbody's.
			KnightController physicsController = (KnightController)target.GetComponent(typeof(KnightController));
			//Exists if the knight is using a scripted physics controller
			if(physicsController)
				velocity = physicsController.GetVelocity();
			//Now we have a velocity variable to use
			
			Vector3 lookAheadVal = velocity * velocityLookAheadVal;
			// Without attributes maxLookAhead is zero, so there is no look-ahead.
			lookAheadVal.x = Mathf.Clamp(lookAheadVal.x, -maxLookAheadVal.x, maxLookAheadVal.x);
			lookAheadVal.y = Mathf.Clamp(lookAheadVal.y, -maxLookAheadVal.y, maxLookAheadVal.y);
			lookAheadVal.z = 0;
			startVal += lookAheadVal;
			
			// Calculate position corrections to keep camera within bounds (warn nan!) 
			Vector3 correction = Vector3.zero;
				
			//set the stating position to a local variable
			//Move the camera to goalPosition and then see what it would be 
			//if it wasn't corrected, store the corrections and then move it back.
			Vector3 oldPosition = transform.position;
			// The camera is moved to the goal for now so the viewport conversions below measure
			// the view from there. It is put back before returning.
			transform.position = startVal; 
				
			//Find the viewport points associated with the transform's new position
			//no more than the camera's frustrum bounds
			Vector3 viewportPointTest = camera.WorldToViewportPoint(target.position);
			Vector3 clampPoint = camera.ViewportToWorldPoint(new Vector3(1,1,viewportPointTest.z));
			// The top-right view corner gives a correction only when it passes the upper bounds,
			// so the correction is never positive.
			correction.x = Mathf.Min(bounds.xMax - clampPoint.x, 0);
			correction.y = Mathf.Min(bounds.yMax - clampPoint.y, 0);
			// The first correction is applied before the bottom-left corner is measured. If the
			// view is larger than the bounds, this second correction is applied last and wins.
			startVal += correction; //this is needed sadly for the ViewportToWorldPoint to give us the value we need.
				
			transform.position = startVal;
			Vector3 otherClampPoint = camera.ViewportToWorldPoint(new Vector3(0,0,viewportPointTest.z));
			correction.x = Mathf.Max(bounds.xMin - otherClampPoint.x, 0);
			correction.y = Mathf.Max(bounds.yMin - otherClampPoint.y, 0);
			startVal += correction;
				
			//restore the camera's position
			transform.position = oldPosition;
				
			//return the corrected starting position
			goalPosition = startVal;
		}
		
		return goalPosition;
	}
	

	public virtual Vector3 GetGemFocusPosition()
	{
		// The point lies 10 units along the target's forward. LateUpdate then turns the camera
		// along -forward, back toward the target.
		return target.position +  target.forward * 10;
	}

	/** Reset this camera's bounds to the level bounds. */
	public virtual void ResetBounds()
	{
		bounds = levelBounds;	
	}

	/** Set the bounds rectangle in this script.
		@param input A new bounds rectangle. */
	public virtual void SetBounds(Rect input)
	{
		bounds = input;	
	}

	/** Set the camera attributes object in this script.
		@param input A new camera attributes object to put into the current attributes object. */
	public virtual void SetAttributes(CameraAttributes input)
	{
		cameraAttributes = input;
	}
	
	/** Reset the attributes object to the target's attributes object if there is a target. */
	public virtual void ResetAttributes()
	{
		if(target)
			cameraAttributes = GetTargetCameraAttributes(target);
		else
			cameraAttributes = null;
	}
	
	/** Return the target's object's attribute reference. */
	public virtual CameraAttributes GetTargetCameraAttributes(Component target)
	{
		if(!target)
				return null;
		// Targets without a Controller give null attributes, and the defaults in GetGoalPosition
		// are used.
		Controller targetController = (Controller) target.GetComponent(typeof(Controller));
		// Get camera focus parameters from the Controller object which wants to be focused on
		return targetController  ?  targetController.cameraAttributes  :  null;
	}
}
