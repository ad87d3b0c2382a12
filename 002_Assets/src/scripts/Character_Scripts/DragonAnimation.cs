using System;
using System.Collections;
using UnityEngine;

/** This script is for triggering the dragon animation on the
    Dragon army boss. */
[AddComponentMenu("Scripts/Character Scripts/Dragon Animation")]
[Serializable]
public class DragonAnimation : MonoBehaviour
{
	/** Time modifier for animation speed. */
	public float eatAnimationSpeedModifier = 1f;
	/** Time modifier for animation speed. */
	public float fireBreatheAnimationSpeedModifier = 1f;
	/** Time modifier for animation speed. */
	public float flyAnimationSpeedModifier = 0.5f;
	/** Time modifier for animation speed. */
	public float idleAnimationSpeedModifier = 1f;
	/** Time modifier for animation speed. */
	public float takeOffAnimationSpeedModifier = .5f;
	/** Time modifier for animation speed. */
	public float landAnimationSpeedModifier = 1f;
	/** Landing dust clouds. */
	public Transform landingEffect;
	/** Delay between landing dust and animation end. */
	public float landingEffectDelay = 0.5f;
	/** Final Crash Wave Effect that is Instantiated. */
	public Transform crashEffect;
	/** Belly Growth Scale multiplier. */
	public float bellyGrowthScale = 0.15f;

	/** The first belly animation state. */
	private AnimationState belly1;
	/** The second belly animation state. */
	private AnimationState belly2;
	/** The stage at which the player is at. */
	private int stage = 0;
	/** Are we between stages? */
	private bool transitioningStages = false;
	
	/** Number of objects eaten */
	private float objectsEaten;
	/** Dragon belly's transform */
	private Transform bellyTransform;
	
	/** This function plays the idle animation at the Start of the level. */
	public virtual void Start()
	{
		animation.Stop();
		
		//Set all animation to non-looping
		animation.wrapMode = WrapMode.Once;
		
		//Set the animation speeds
		animation["DragonEat"].speed = eatAnimationSpeedModifier;
		animation["DragonFire"].speed = fireBreatheAnimationSpeedModifier;
		animation["DragonTakeoff1"].speed = takeOffAnimationSpeedModifier;
		animation["DragonLand"].speed = landAnimationSpeedModifier;

		//Set all looping animations to loop
		animation["DragonIdle"].wrapMode = WrapMode.Loop;
		animation["DragonIdle"].speed = idleAnimationSpeedModifier;
		animation["DragonHang1"].wrapMode = WrapMode.Loop;
		animation["DragonHang2"].wrapMode = WrapMode.Loop;
		animation["DragonHang3"].wrapMode = WrapMode.Loop;
		animation["DragonFly"].wrapMode = WrapMode.Loop;
		animation["DragonFly"].speed = flyAnimationSpeedModifier;
		animation["DragonFly"].layer = 5;
		
		//Find the head of the dragon
		Transform head = transform.Find("DragonBiped");
        bellyTransform = transform.Find("DragonBiped/DragonBiped Pelvis/DragonBiped Spine/DragonBiped Spine1/DragonBelly");

		//Add the head to the fly animation as a mixingtransform
		animation["DragonFly"].AddMixingTransform(head);
		
		animation.Play("DragonIdle");
	}

	/** This function plays the eat animation. Sets it to return to
	    the idle animation instead of a normal crossfade. */
	public virtual IEnumerator Eat()
	{	
		animation.CrossFade("DragonEat");
		animation.CrossFadeQueued("DragonIdle");
		
		yield return new WaitForSeconds(animation["DragonEat"].length);
		float oldVal = objectsEaten;
		float timeVal = 0;
		while(objectsEaten != oldVal+1)
		{
			objectsEaten = Mathf.Lerp(oldVal, oldVal+1, timeVal);
			timeVal += Time.deltaTime;
			yield return new WaitForFixedUpdate();
		}
	}
	
	public virtual void LateUpdate()
	{
		bellyTransform.localScale = new Vector3(1,1,1) * (1 + objectsEaten * bellyGrowthScale);
	}

	/** This function plays the fireball attack animation. */
	public virtual void Fireball()
	{
		animation.CrossFade("DragonFire");
		animation.CrossFadeQueued("DragonIdle");
	}

	/** This function plays the take off animation and sends
	    TakeoffFinished message when complete. */
	public virtual IEnumerator TakeOff()
	{
		if( stage < 4 )
		{
			animation.Stop ();
			animation.CrossFade("DragonTakeoff1");
			yield return new WaitForSeconds(animation["DragonTakeoff1"].length);
			animation.CrossFadeQueued("DragonFly");
		}
		else if( stage == 4 )
		{
			animation.Stop ();
			animation.CrossFade("DragonTakeoff3");
			yield return new WaitForSeconds(animation["DragonTakeoff3"].length);
		}
		if( stage != 7 )
			SendMessage("TakeoffFinished");
	}

	/** Wait for takeoff and then set the animation to focus on the flying
	    animations. */
	public virtual IEnumerator Fly()
	{
		if( transitioningStages )
			yield break;
		transitioningStages = true;
		yield return StartCoroutine( TakeOff() );
		if( stage < 4 )
		{
			animation.Play ( "DragonFlightPath" + stage );
			yield return new WaitForSeconds(2);
		}
		if( stage == 4 )
			animation.Play ( "DragonFlightPath4" );
		if( stage == 7 )
		{
			animation.Play ( "DragonFlightPath5" );
			yield return new WaitForSeconds(2);
		}
		if( stage == 3 )
			yield return new WaitForSeconds(2);
		yield return StartCoroutine( Land() );
		stage++;
		transitioningStages = false;
	}

	/** This function plays the dragon landing animation and the dust
	    events. Or the crash animation and dust events. */
	public virtual IEnumerator Land()
	{
		if( stage == 7 )
		{
			Instantiate(crashEffect, transform.position, transform.rotation);
			Camera.main.SendMessage("Shake", ShakeStyle.Omni);
			
			//Wait a few seconds and end the level
			yield return new WaitForSeconds(2f);
			StartCoroutine(MainController.LevelComplete());
			yield break;
		}
		if( stage >= 4 )
		{
			animation.CrossFade("DragonHang" + (stage-3), 0.5f);
			Camera.main.SendMessage("Shake", ShakeStyle.Omni);
			yield break;
		}
		animation.Stop("DragonFly");
		animation.CrossFade("DragonLand");
		animation.CrossFadeQueued("DragonIdle");
		yield return new WaitForSeconds(landingEffectDelay);
		Instantiate(landingEffect, transform.position, transform.rotation);
		Camera.main.SendMessage("Shake", ShakeStyle.Omni);
		yield return new WaitForSeconds(animation["DragonLand"].length-landingEffectDelay);
		SendMessage( "Landed", SendMessageOptions.DontRequireReceiver );
	}
}
