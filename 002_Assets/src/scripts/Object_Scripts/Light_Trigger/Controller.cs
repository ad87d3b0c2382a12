/*
 * When a collider passing Util.IsKnight enters this trigger, start shifting the light toward
 * endColour over timeToShift.
 */
using UnityEngine;

using UnityScript.Lang;

[AddComponentMenu("Scripts/Object Scripts/Light Trigger")]
public class LightTrigger : MonoBehaviour {
	public  Color endColour;
	public  float timeToShift;
	
	void  OnTriggerEnter ( Collider hit  ){
		if (Util.IsKnight(hit) ){
			StartCoroutine(LightFunctions.ShiftLightColour(endColour, timeToShift));
		}
	}
}
