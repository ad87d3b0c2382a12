using System;
using System.Collections;

using UnityEngine;

[System.Serializable]
[AddComponentMenu("Scripts/Trap Scripts/Crusher Controller")]
[RequireComponent(typeof(Collider))]
public class OldCrusherController : Controller, ITrap
{
	/// <summary>
	/// Continuous means that the crusher will go, go, go, (press, go, go, go)!
	/// Inverted is the same:  go, go, go, press
	/// OncePerInput means that the crusher goes go, go after being activated and you have to toggle it again to start it again.
	/// OneTime involves one press and then deactivates itself permanently.
	/// </summary>
	[System.Serializable] 
	public enum CrusherStyle {Continuous, ContinuousInverted, OncePerInput, OneTime}
	/// <summary>
	/// Ready means that the unit is ready to start its cycle
	/// Crushing means it is moving towards the target, activating the killzone
	/// Pressing means it has met the target, and is pausing for a few frames to indicate that a kill happened
	/// Rechambering means it is returning from the target crash destination to the start position
	/// </summary>
	[System.Serializable]
	public enum CrusherStage {Ready, Crushing, Pressing, Rechambering}
	public float rechamberTime = 2.0f;		//Time to return from the Press state to the Ready location
	public float crushTime = 0.5f;			//Time that it should take for the unit to slam down
	public float pressTime = 0.5f;			//Pause after it has impacted before returning
	public float readyTime = 1.0f;			//How long to wait before cycling the crusher
	public float firstActivationDelay = 0.0f; //How long to wait for from activation until the first time it starts cycling (multiple InputOn calls just drop packets)
	
	//The visual indicator and object that is the restPoint (the position it must move from) and the crushPoint (where it waits until knocked off)
	public Transform impactEffect;
	public GameObject restPoint;
	public GameObject crushPoint;
	
	public CrusherStyle crusherStyle = CrusherStyle.Continuous;
	public string impactMessage = "Crush";
	private CrusherStage stage = CrusherStage.Ready;
	private float stageStarted;
	
	private bool running = false;
	private SoundUtilities soundUtil = SoundUtilities.GetInstance();
	
	/// <summary>
	/// Start forces the input-off state, so a ContinuousInverted crusher begins its delayed
	/// activation while every other style starts idle.
	/// </summary>
	public virtual void Start ()
	{
		stageStarted = Time.time;
		InputOff();
	}
	
	public virtual void FixedUpdate ()
	{
		float lerpValue = 0;
		switch (stage)
		{
			// Only this stage checks running, so Deactivate mid-cycle still lets the current
			// stroke finish and return to Ready.
			case CrusherStage.Ready:
				lerpValue = 0;
				
				//If we just transitioned, reset the wall time to this time.
				if(!running)
					stageStarted = Time.time;
				//If we're on, and this stage was started long enough ago...
				else if((Time.time-stageStarted) > readyTime && running)
				{
					//Move to the next stage of operation, and update whens that started
					stage = CrusherStage.Crushing;
					stageStarted = Time.time;
				}
			break;
			
			case CrusherStage.Crushing:
				//And amidst this lerping between the positions...determine how far along we've gone
				lerpValue = (Time.time-stageStarted)/crushTime;
			
				//We're Crushing, so let's set the trigger to true
				collider.isTrigger = true;
			
				//And if it's been crushing long enough...
				if((Time.time-stageStarted) > crushTime)
				{
					//Move to the next stage of operation, and update whens that started
					stage = CrusherStage.Pressing;
					stageStarted = Time.time;
					PlayImpactEffects();
				}
			break;
			
			case CrusherStage.Pressing:
				//We've crushed, so the lerp value is as close as possible
				lerpValue = 1.0f;
			
				//This crusher isn't crushing, so turn off the trigger
				collider.isTrigger = false;
			
				//If this crusher just crushes once after activation, and is pressing for the duration...this blows it away
				//This is actually pretty useful when you want to turn it on to move it around and tweak settings
				//So if it's not the one-time mode...
				//AND if it's been pressed for long enough...
				//move on to rechambering
				if (crusherStyle != CrusherStyle.OneTime)
				{
					if((Time.time-stageStarted) > pressTime)
					{
						//Move to the next stage of operation, and update whens that started
						stage = CrusherStage.Rechambering;
						stageStarted = Time.time;
					}
				}
			break;
			
			case CrusherStage.Rechambering:
				//And amidst this lerping between the positions...determine how far along we've gone
				lerpValue = (Time.time-stageStarted)/rechamberTime;
				// Squaring makes the return start slow and speed up: halfway through the time, 0.5
				// becomes 0.25, leaving it 75% of the way down.
				lerpValue *= lerpValue;
				lerpValue = 1 - lerpValue;
			
				//If it's been rechambering long enough...
				if((Time.time-stageStarted) > rechamberTime)
				{
					//Move to the next stage of operation, and update whens that started
					stage = CrusherStage.Ready;
					stageStarted = Time.time;
				
					//If we want one activation per input, deactivate
					if(crusherStyle == CrusherStyle.OncePerInput)
						Deactivate();
					
				}
			break;
		}
		// The position is rewritten every fixed step, so the object always stays on the line from
		// restPoint to crushPoint.
		transform.position = Vector3.Lerp(restPoint.transform.position, crushPoint.transform.position, lerpValue);
	}
	//Hurt stuff
	public virtual void OnTriggerEnter (Collider hit)
	{
		hit.SendMessage(impactMessage, SendMessageOptions.DontRequireReceiver);
	}
	
	public virtual void InputOn()
	{
		if(crusherStyle != CrusherStyle.ContinuousInverted)
			StartCoroutine(Activate());
		else
			Deactivate();
	}
	
	public virtual void InputOff()
	{
		if(crusherStyle != CrusherStyle.ContinuousInverted)
			Deactivate();
		else
			StartCoroutine(Activate());
	}
	
	public virtual IEnumerator Activate()
	{
		// Repeated input starts one coroutine per call. Deactivate stops them all.
		yield return new WaitForSeconds(firstActivationDelay);
		running = true;
	}

	public virtual void Deactivate()
	{
		StopAllCoroutines();	// a pending delayed activation too
		running = false;
	}
	
	public virtual void PlayImpactEffects()
	{
		Instantiate(impactEffect, collider.bounds.center, transform.rotation);
		Camera.main.SendMessage("Shake", ShakeStyle.Omni);
		
		//Play the impact sound
		AudioClip audioClip = SoundUtilities.GetTrap("crush_thump");
		
		GameObject objectPlayer = new GameObject("One shot audio");
		objectPlayer.transform.position = transform.position;
		AudioSource playerSource = (AudioSource) objectPlayer.AddComponent(typeof(AudioSource));
		playerSource.clip = audioClip;
		playerSource.volume = 2.0f;
		playerSource.rolloffMode = AudioRolloffMode.Linear;
		playerSource.Play();
		// The temporary audio object is removed once the clip has had time to finish.
		Destroy(objectPlayer, audioClip.length);
	}
}
