/*
 * Toggle switch in which the first collider to enter an empty trigger flips triggered; further
 * entries before all colliders leave do not flip it again. Each flip sends InputOn or InputOff to
 * triggeredObjects, sets the animator's EventCycle flag and plays a sound. Internal triggers
 * follow triggered through PlayTriggered and PlayUnTriggered. startDisabled inverts what triggered
 * means for the targets.
 */
using UnityEngine;
using System.Collections;

using UnityScript.Lang;

public class MEC_Toggle : MonoBehaviour {
		public  GameObject[] triggeredObjects;
		 
		public  AudioClip buttonSound;
		public  GameObject[] internalTriggers;
		 
		 
	public  bool triggered;
		public  bool startDisabled;
	 
	private  Animator animator;
		[System.NonSerialized]
		public  bool linked;
	private  ArrayList colliderCount =  new ArrayList();
	 
	private  bool collisionHack;
	 
		void  Start (){
		animator = (Animator )GetComponent(typeof(Animator));
			// Starts triggered, and since triggered is true here every internal trigger receives
			// InputOn.
			if (startDisabled){
		       	triggered = true;
				for (int objecti=0, objecti_max=internalTriggers.Length; objecti<objecti_max; objecti++){
				if (!internalTriggers[objecti])
					continue;
				if (triggered){
					internalTriggers[objecti].SendMessage("InputOn", SendMessageOptions.DontRequireReceiver);
				}else{
					internalTriggers[objecti].SendMessage("InputOff", SendMessageOptions.DontRequireReceiver);
				}
			}					}
		}
		
		void  Update (){
		// Clears EventCycle once the animator reaches a state tagged Playing, so each flip starts
		// the animation once.
		if(animator.GetBool("EventCycle"))
			if(animator.GetCurrentAnimatorStateInfo(0).IsTag("Playing"))
				animator.SetBool("EventCycle", false);
	}
	
	void  FixedUpdate (){
		if (colliderCount.Count > 0){
			// Prunes destroyed colliders and dying knights, which lets the next entry flip the
			// switch again.
			colliderCount.Remove(null);
			for (int i = 0; i < colliderCount.Count; i++){
				Collider col = colliderCount[i] as Collider;
				if (!col || Util.IsKnightDying( col.transform ) ){
					colliderCount.RemoveAt(i--);
				}
			}
		}
	}

	void  OnTriggerEnter ( Collider hit  ){
		// Only an entry into an empty trigger flips the switch; later entries just join the list.
		if (colliderCount.Count == 0){
			triggered = !triggered;
			UpdateTriggeredObjects();
		}
		colliderCount.Add(hit);
	}
	
	void  OnTriggerExit ( Collider hit  ){
		colliderCount.Remove(hit);
	}
	
		public  void  UpdateTriggeredObjects (){
		animator.SetBool("EventCycle", true);
		for (int objecti=0, objecti_max=triggeredObjects.Length; objecti<objecti_max; objecti++){
				if (!triggeredObjects[objecti])
				continue;
			// Targets are on when triggered differs from startDisabled. With startDisabled the
			// switch starts triggered and off, and the first flip sets triggered false, sending
			// InputOn.
			if (triggered != startDisabled){
				triggeredObjects[objecti].SendMessage("InputOn", SendMessageOptions.DontRequireReceiver);
			}else{
				triggeredObjects[objecti].SendMessage("InputOff", SendMessageOptions.DontRequireReceiver);
			}
		}
		if (triggered)
			PlayTriggered();
		else
			PlayUnTriggered();
		AudioSource.PlayClipAtPoint( buttonSound, transform.position );
	}
	
	public  void  UpdateSecondaryObjects ( bool triggerVal  ){
		for (int objecti=0, objecti_max=internalTriggers.Length; objecti<objecti_max; objecti++){
				if (!internalTriggers[objecti])
				continue;
			if (triggerVal){
				internalTriggers[objecti].SendMessage("InputOn", SendMessageOptions.DontRequireReceiver);
			}else{
				internalTriggers[objecti].SendMessage("InputOff", SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
		public  void  PlayTriggered (){
		if(linked)
			triggered = true;
		// Internal triggers follow triggered whether or not this toggle is linked.
		UpdateSecondaryObjects(triggered);
	}
	
		public  void  PlayUnTriggered (){
		if(linked)
			triggered = false;
			UpdateSecondaryObjects(triggered);
	}
}
