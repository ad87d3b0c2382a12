using System;
using System.Collections;
using UnityEngine;

[AddComponentMenu("Scripts/Object Scripts/Cannon")]
[RequireComponent(typeof(Collider))]
[Serializable]
public class Cannon : MonoBehaviour
{
	/// public field
	public Transform cannonballSpawnPoint;   
	public float fireForce = 100.0f;    
	public float fireDelay = 1.1f;  
	public float respawnDelay = 0.5f;
	public float traversalSpeed = 0.002f;   //[.001?-.004] About right
	public Transform cannonball;   
	public LayerMask targetingLayerMask;
	public CannonSights targetingSightsObject;
    
	public GameObject fireEffect;
	public GameObject muzzleTrailEffect;
	public Transform muzzleBone;
	public GameObject[] objectsToActivate;   //Used for rotating platform
	
	//private
	private bool loaded = false;
	private bool readyToFire = false;

	private bool wantToFire = false;
	
	private GameObject loadedObject;	
	private float pitch;
	private int lastAnimationStateNameHash;
	
	private Vector3 ricochetPoint, ricochetDirection;
	
	private KnightController loadedKnightController;
	private KnightDeaths loadedDeathScript;
	private CameraFocus cameraFocus;
	private Animator animator;
	
	private Transform t;
        
    // Use this for initialization
    public virtual void Start()
    {
		loaded = false;
		readyToFire = false;
		cameraFocus = (CameraFocus)UnityEngine.Object.FindObjectOfType(typeof(CameraFocus));
		animator = (Animator)GetComponent(typeof(Animator));
		t = transform;
		
		// Linked objects start inactive until a knight is loaded.
		foreach(GameObject obj in objectsToActivate)
		{
			obj.SendMessage("InputOff");
		}
	}

	/// <summary>
	/// Loads a knight into the cannon.
	/// </summary>
	public virtual void OnTriggerEnter(Collider hit)
	{
		if(Util.IsKnight(hit.transform))
		{
			loadedObject = hit.gameObject;
			loadedKnightController = (KnightController)hit.gameObject.GetComponent(typeof(KnightController));
			loadedDeathScript = (KnightDeaths)hit.gameObject.GetComponent(typeof(KnightDeaths));
			// A press from an earlier load must not fire the new knight.
			wantToFire = false;
			loaded = true;
			pitch = 0;
			animator.SetBool("CannonLoaded", true);
			
			foreach(GameObject obj in objectsToActivate)
			{
				obj.SendMessage("InputOn");
			}
			
			targetingSightsObject.Enable();
			loadedKnightController.SetControllable(false);
		}
	}

    // Update is called once per frame
    public virtual void Update()
    {
		ManageAnimatorStateChanges();
		if(!loaded) return;
		HandleInput();
		UpdateRicochetPoint();
	}
	
	private void HandleInput()
	{
		float input = cInput.GetAxis("Horizontal");
		// This reads the quaternion's y component, not an angle. For a pure Y rotation, above 0.5
		// means more than 60 degrees of yaw, so steering is mirrored.
		if(t.rotation.y > 0.5f) input = -input;
		
		// Pitch is clamped to 0..1 and changes per frame. At 0.002, a full sweep takes 500 frames
		// of full input.
		pitch = Mathf.Clamp01(pitch + input*traversalSpeed);
		animator.SetFloat("Pitch", pitch);
		
		if(cInput.GetButtonDown("Jump")) wantToFire = true;
		if(wantToFire && readyToFire) StartCoroutine(Fire());
	}

	/// <summary>
	/// Fire cannon using animation.
	/// </summary>
	/// 
	/// <remarks>
	/// Performs the knight response to having been placed on the cannon.<br/>
	/// This delays respawn until after the firing has completed. <br/>
	/// However, once the cannon has been fired, it respawns the knight and allows the cannon to be reused.
	/// </remarks>
	public virtual IEnumerator Fire()
	{
		animator.SetBool("CannonTriggered",true);
		// This is cleared before the first yield, so later Update calls cannot start a second Fire
		// for the same shot.
		readyToFire = false;
		
		// Respawn is held for the whole firing sequence, including the cannonball's flight.
		loadedDeathScript.HoldRespawn();
		
		yield return new WaitForSeconds(fireDelay);
		
		CreateFiringEffects();
		Transform cb = FireCannonball();
		// Clearing loaded right after the shot stops Update from handling input or ricochet
		// updates.
		ResetCannon();
		
		// This waits until the cannonball object is destroyed.
		while(cb)
		{
			yield return null;
		}
		
		yield return new WaitForSeconds(respawnDelay);
		loadedDeathScript.AllowRespawn();
		loadedKnightController.Spawn();
	}


	/// <summary>
	/// Gets the cannon's forward vector.
	/// </summary>
	/// <returns>
	/// The cannon direction.
	/// </returns>
	private Vector3 GetCannonDirection()
	{
		var euler = t.rotation.eulerAngles;
		
		// Pitch 0..1 subtracts 0..π radians. With zero euler angles, pitch 0 gives yaw π and x =
		// -1, pitch 1 gives x = +1, and pitch 0.5 gives roll π/2 and y = 1. Z is always 0, so
		// shots stay in the XY plane.
		float yaw = Mathf.Deg2Rad*(euler.y+180) - pitch*Mathf.PI;
		float roll = Mathf.Deg2Rad*(euler.z+180) - pitch*Mathf.PI;
				
		Vector3 dir = new Vector3(Mathf.Cos(yaw), Mathf.Sin(roll), 0);	
		
		return dir;
	}

	/// <summary>
	/// Create the cannon firing effects.
	/// </summary>
	private void CreateFiringEffects()
	{
		loadedDeathScript.DropWeapon(new Vector3(0,200,0));
		
		GameObject.Instantiate(fireEffect, muzzleBone.transform.position, muzzleBone.transform.rotation);
		GameObject muzzleEffect = (GameObject)GameObject.Instantiate (muzzleTrailEffect,muzzleBone.transform.position, muzzleBone.transform.rotation);
		muzzleEffect.transform.parent = muzzleBone.transform;
		
		audio.Play();
		Camera.main.SendMessage("Shake", ShakeStyle.Omni);
		
		targetingSightsObject.Pulse();
		targetingSightsObject.Disable();
	}

	/// <summary>
	/// Fires the cannonball entity.
	/// </summary>
	/// <returns>
	/// The cannonball object.
	/// </returns>
	private Transform FireCannonball()
	{
		var cb = (Transform)GameObject.Instantiate(cannonball, GetCannonLaunchPosition(), Quaternion.identity);
		
		Cannonball cbScript = cb.GetComponent(typeof(Cannonball)) as Cannonball;
		
		cbScript.SetDirection(GetCannonDirection());
		cbScript.SetSpeed(fireForce);
		cbScript.SetKnightDeaths(loadedDeathScript);
		cbScript.SetFired(true);
		
		return cb;
	}

	/// <summary>
	/// Resets the cannon.
	/// </summary>
	private void ResetCannon()
	{
		loaded = false;
		animator.SetBool("CannonLoaded",false);
		animator.SetBool("CannonTriggered",false);
		targetingSightsObject.Disable();
	}

	/// <summary>
	/// Gets the cannon launch position.
	/// </summary>
	/// <returns>
	/// The cannon launch position.
	/// </returns>
	private Vector3 GetCannonLaunchPosition()
	{
		return cannonballSpawnPoint.position;
	}

	/// <summary>
	/// Manages the animation state changes.
	/// </summary>
	/// 
	/// <remarks>
	/// Allows for responses to events related to animation states.<br/>
	/// <br/>
	/// Used to notify of cannon readiness to allow firing, as well as to notify objects of cannon rotation.
	/// </remarks>
	private void ManageAnimatorStateChanges()
	{
		AnimatorStateInfo animatorState = animator.GetCurrentAnimatorStateInfo(0);
		
		// State reactions run once per state change, not every frame.
		if(animatorState.nameHash != lastAnimationStateNameHash)
		{
			lastAnimationStateNameHash = animatorState.nameHash;
			if(animatorState.IsName("Base Layer.IdleBlendTree")) readyToFire = true;
			// Linked objects are switched off only once the cannon is stowed and empty.
			if(animatorState.IsName("Base Layer.Stowed") && !loaded)
			{
				foreach(GameObject obj in objectsToActivate)
				{
					obj.SendMessage("InputOff");
				}
			}
		}
	}

	/// <summary>
	/// Update the ricochet point for cannonball trajectory.
	/// </summary>
	public virtual void UpdateRicochetPoint()
	{
		RaycastHit hit = new RaycastHit();
		
		float ballRadius = 1.0f;
		
		// If nothing is hit within 999 units, the previous ricochet point and direction are kept.
		if(Physics.SphereCast(GetCannonLaunchPosition(), ballRadius, GetCannonDirection(), out hit, 999, targetingLayerMask)) //bounces once
		{
			ricochetPoint = hit.point;
			ricochetDirection = Vector3.Reflect(GetCannonDirection(), hit.normal);
			ricochetDirection.Normalize();
		}
		
		targetingSightsObject.SetSightCoordinates(GetCannonLaunchPosition(), ricochetPoint, ricochetDirection);
	}
	
}
