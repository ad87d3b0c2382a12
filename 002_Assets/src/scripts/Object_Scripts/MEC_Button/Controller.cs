/*
 * Pressure button that tracks the colliders inside its trigger and holds triggered true while any
 * remain. It sends InputOn to every target and internal trigger when pressed and InputOff when
 * released, with a sound each time. State changes happen in FixedUpdate from the tracked list, not
 * in the trigger callbacks. Update mirrors triggered into the animator.
 */
using UnityEngine;
using System.Collections;

using UnityScript.Lang;

public class MEC_Button : MonoBehaviour {
		public  GameObject[] triggeredObjects;
		 
		public  AudioClip buttonSound;
		public  GameObject[] internalTriggers;
		 
	public  bool triggered;
	 
	private  Animator animator;
		[System.NonSerialized]
		public  bool linked;
	/// <summary>
	/// Colliders currently inside the trigger; a collider that enters twice is listed twice.
	/// </summary>
	private  ArrayList colliderCount =  new ArrayList();
	 
	private  bool collisionHack;
	 
		void  Start (){
		animator = (Animator )GetComponent(typeof(Animator));
		}
		
		void  Update (){
		animator.SetBool("triggered", triggered);
	}
	
	void  FixedUpdate (){
		if (colliderCount.Count > 0){
			// Drops entries destroyed while inside or belonging to a dying knight so they cannot
			// hold the button down; the index steps back after each removal so the shifted entry
			// is still checked.
			colliderCount.Remove(null);
			for (int i = 0; i < colliderCount.Count; i++){
				Collider col = colliderCount[i] as Collider;
				if (!col || Util.IsKnightDying( col.transform ) ){
					colliderCount.RemoveAt(i--);
				}
			}
		}
		if (colliderCount.Count == 0 && triggered){
			// Release waits one extra FixedUpdate: the first empty step only sets the flag, and
			// the button goes up on the next step if the list is still empty. Any collider present
			// clears the flag.
			if(!collisionHack){
	    		collisionHack = true;
	    		return;
	    	}
			triggered = false;
			UpdateTriggeredObjects();
		}
		if (colliderCount.Count > 0 && !triggered){
			triggered = true;
			UpdateTriggeredObjects();
		}
		if (colliderCount.Count > 0){
			collisionHack = false;
		}
	}

	void  OnTriggerEnter ( Collider hit  ){
		colliderCount.Add(hit);
	}
	
	void  OnTriggerExit ( Collider hit  ){
		colliderCount.Remove(hit);
	}
	
		public  void  UpdateTriggeredObjects (){
		for (int objecti=0, objecti_max=triggeredObjects.Length; objecti<objecti_max; objecti++){
				if (!triggeredObjects[objecti])
				continue;
			if (triggered)
				triggeredObjects[objecti].SendMessage("InputOn", SendMessageOptions.DontRequireReceiver);
			else
				triggeredObjects[objecti].SendMessage("InputOff", SendMessageOptions.DontRequireReceiver);
		}		
		for (int objecti=0, objecti_max=internalTriggers.Length; objecti<objecti_max; objecti++){
				if (!internalTriggers[objecti])
				continue;
			if (triggered)
				internalTriggers[objecti].SendMessage("InputOn", SendMessageOptions.DontRequireReceiver);
			else
				internalTriggers[objecti].SendMessage("InputOff", SendMessageOptions.DontRequireReceiver);
		}		
		if (triggered)
			PlayTriggered();
		else
			PlayUnTriggered();
		// Plays on both press and release.
		AudioSource.PlayClipAtPoint( buttonSound, transform.position );
	}
	
		public  void  PlayTriggered (){
		if(linked)
			triggered = true;
	}
	
		public  void  PlayUnTriggered (){
		if(linked)
			triggered = false;
	}
}
