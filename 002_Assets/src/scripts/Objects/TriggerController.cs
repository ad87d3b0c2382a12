/*
 * Sends InputOn to each object in triggeredObjects when a collider accepted by Util.IsKnight
 * enters, or InputOff if sendInputOnEnter is false. With triggerOnLeave set, the opposite message
 * goes out on exit. InputOn and InputOff arm or disarm the trigger relative to startAsActive.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu ("Scripts/Object Scripts/Trigger Controller")]
public class TriggerController : MonoBehaviour {
	public GameObject[] triggeredObjects;
	
	public bool fireOnce;
	public bool triggerOnLeave;
	public bool startAsActive = true;
	
	public bool sendInputOnEnter = true;
	
	private bool triggerActive;
	
	public void Start () {
		triggerActive = startAsActive;
	}
		
	public void  OnTriggerEnter (Collider hit) {
		if (!triggerActive) return;
		
		if (!Util.IsKnight(hit)) return;
		
		UpdateTriggeredObjects(sendInputOnEnter);
			
		// Destroying the whole GameObject removes the trigger, so a fireOnce trigger sends only
		// its first enter message.
		if (fireOnce) Destroy(gameObject);
	}
	
	public void  OnTriggerExit (Collider hit) {
		if (!triggerActive) return;
		if (!triggerOnLeave) return;
		
		if (!Util.IsKnight(hit)) return;
		
		UpdateTriggeredObjects(!sendInputOnEnter);
	}
	
	public void UpdateTriggeredObjects(bool val){
		foreach (GameObject obj in triggeredObjects)
			obj.SendMessage((val) ? "InputOn" : "InputOff", SendMessageOptions.DontRequireReceiver);
	}
	
	
	public void InputOn(){
		triggerActive = !startAsActive;
	}
	
	
	public void InputOff(){
		triggerActive = startAsActive;
	}
}
