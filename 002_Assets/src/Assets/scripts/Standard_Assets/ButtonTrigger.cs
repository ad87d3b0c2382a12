/*
 * A trigger-volume button that sends "InputOn" or "InputOff" to each object in triggeredObjects.
 * Colliders inside the volume are tracked in colliderCount by OnTriggerEnter and OnTriggerExit.
 * FixedUpdate then drops destroyed colliders and dying knights from that list before running the
 * active mode. In pressure mode the button is on while anything is inside. In toggle mode it flips
 * on each entry into an empty volume. Every change also plays the press or unpress animation,
 * recolours the light and plays the sound.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
[AddComponentMenu("Scripts/Object Scripts/Button Trigger")]
public class ButtonTrigger : MonoBehaviour
{
	public GameObject[] triggeredObjects;
	
	public bool toggle;
	public AudioClip buttonSound;
	
	public GameObject attachedLight;
	public Color offColour = new Color(1f, 0.2f, 0.2f, 1f);
	public Color onColour = new Color(0.2f, 1f, 0.75f, 1f);
	
	public bool triggered;
	private ArrayList colliderCount = new ArrayList();
	
	private Light actualLight;
	private bool collisionHack = false;
	/// <summary>
	/// Set by another script; when true, PlayTriggered and PlayUnTriggered also write triggered, so
	/// the state can be driven from outside.
	/// </summary>
	[System.NonSerialized]
	public bool linked = false;
	
	public virtual void Awake(){
		actualLight = attachedLight.GetComponentInChildren<Light>();
	}
	
	public virtual void Update(){
		// The light pulses between 2 and 6 every 5 seconds: at time 0 the cosine is 1, giving 6,
		// and at 2.5 seconds it is -1, giving 2.
		actualLight.intensity = (Mathf.Cos(Time.time/5 * 2 * Mathf.PI) * 2) + 4;
	}
	
	public virtual void FixedUpdate() {
		if(colliderCount.Count > 0){
			colliderCount.Remove(null);
			for(int stuffToRemove = 0; stuffToRemove < colliderCount.Count; stuffToRemove++){
				Collider colliderThing = colliderCount[stuffToRemove] as Collider;
				if(!colliderThing || Util.IsKnightDying(colliderThing.transform)){
					// The index is stepped back so the entry that slides into the freed slot is
					// checked on the next pass.
					colliderCount.RemoveAt(stuffToRemove--);
				}
			}
		}
		if (!toggle) {
			UpdatePressureSwitch();
		} else {
			UpdateToggleSwitch();
		}
	}
	
	public virtual void UpdatePressureSwitch() {
		//We have a hack with collisions here because when there are two objects
		//that can trigger the object, it doesn't fire half of the time.  
		//This is a workaround.
		if ((colliderCount.Count == 0) && triggered) {
			if (!collisionHack) {
				collisionHack = true;
			} else {
				triggered = false;
				UpdateTriggeredObjects();
			}
		}
		if ((colliderCount.Count > 0) && !triggered){
			triggered = true;
			UpdateTriggeredObjects();
		}
		// Any occupant disarms the pending release, so a single empty step never turns the button
		// off.
		if(colliderCount.Count > 0){
			collisionHack = false;
		}
	}
	
	public virtual void UpdateToggleSwitch() {}
	
	public virtual void AddToTriggeredObjects(GameObject obj){
        // Grows the array by one, copying the old entries and putting obj last.
        GameObject[] newArray = new GameObject[triggeredObjects.Length+1];
        int i;
        for (i = 0; i < triggeredObjects.Length; ++i)
            newArray[i] = triggeredObjects[i];
        newArray[i] = obj;
        triggeredObjects = newArray;
	}
	
	public virtual void OnTriggerEnter(Collider hit){
		// Flips only when the volume was empty, so a second body entering while one is already
		// inside does not flip it back.
		if ((colliderCount.Count == 0) && toggle) {
			triggered = !triggered;
			UpdateTriggeredObjects();
		}
		colliderCount.Add(hit);
	}
	
	public virtual void OnTriggerExit(Collider hit){
		colliderCount.Remove(hit);
	}
	
	public virtual void UpdateTriggeredObjects() {
		foreach (GameObject x in triggeredObjects){
			// Entries whose objects were destroyed are skipped.
			if(!x){
				continue;
			}
			if (triggered){
				x.SendMessage("InputOn", SendMessageOptions.DontRequireReceiver);
			} else {
				x.SendMessage("InputOff", SendMessageOptions.DontRequireReceiver);
			}
		}
		
		if(triggered){
			PlayTriggered();
		} else {
			PlayUnTriggered();
		}
		
		AudioSource.PlayClipAtPoint(buttonSound,transform.position);
	}
	
	public virtual void PlayTriggered(){
		//Play "Pressed" animation
		transform.animation.Play("Press");
		actualLight.color = onColour;
		if(linked){
			triggered = true;
		}
	}
	
	public virtual void PlayUnTriggered(){
		//Play "UnPressed" animation
		transform.animation.Play("UnPress");
		actualLight.color = offColour;
		if(linked){
			triggered = false;
		}
	}
}
