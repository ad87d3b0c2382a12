/*
 * Forwards InputOn and InputOff to every direct child, ignoring children with no matching method.
 */
using UnityEngine;


[System.Serializable]
[AddComponentMenu ("Scripts/Object Scripts/Relay Input")]
public class RelayInput : MonoBehaviour {
	
	public void InputOn(){
    	// Iterating a Transform covers only direct children, not deeper descendants.
    	foreach (Transform child in transform) {
        	child.SendMessage("InputOn", SendMessageOptions.DontRequireReceiver);
    	}
	}
	
	public void InputOff(){
    	foreach (Transform child in transform) {
        	child.SendMessage("InputOff", SendMessageOptions.DontRequireReceiver);
    	}
	}
	
}
