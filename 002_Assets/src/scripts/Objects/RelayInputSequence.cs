/*
 * Coroutines that send InputOn or InputOff to each entry's target in array order. Each message
 * waits its own entry's delay after the previous one, so the delays add up. For example, delays of
 * 1 and 2 send messages at 1 and 3 seconds. Entries without a target are skipped with no wait.
 * InputOff does nothing when sendOffMessages is false.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class InputSequenceEntry{
	public Transform target;
	public float delay;
}

[System.Serializable]
[AddComponentMenu ("Scripts/Object Scripts/Relay Input Sequence")]
public class RelayInputSequence : MonoBehaviour {
	public InputSequenceEntry[] entries;
	public bool sendOffMessages = true;
	
	public IEnumerator InputOn(){
		for(var i = 0; i < entries.Length; i++){
			if (entries[i].target){
				yield return new WaitForSeconds(entries[i].delay);
				entries[i].target.SendMessage("InputOn", SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	
	public IEnumerator InputOff(){
		if (!sendOffMessages) yield break;
		
		for(var i = 0; i < entries.Length; i++){
			if (entries[i].target){
				yield return new WaitForSeconds(entries[i].delay);
				entries[i].target.SendMessage("InputOff", SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
}
