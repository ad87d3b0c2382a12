/*
 * Fades RenderSettings.ambientLight linearly from its current colour to a target colour over
 * timeToShift seconds, run as a coroutine; the static shifting flag lets a new fade cancel a
 * running one.
 */
using UnityEngine;
using System.Collections;

public class LightFunctions : MonoBehaviour {
	static Color startColour;
	static bool shifting;
	
	public static IEnumerator ShiftLightColour(Color endColour, float timeToShift){
		float start = Time.time;
		// A running fade sees the cleared flag and stops within a frame.
		if(shifting){
			shifting = false;
			yield return typeof(WaitForEndOfFrame);
		}
		
		startColour = RenderSettings.ambientLight;
		
		shifting = true;
		while(endColour != RenderSettings.ambientLight){
			if(!shifting){
				break;
			}
			
			float weight = (Time.time - start) / timeToShift;
			weight = Mathf.Clamp01(weight);
			RenderSettings.ambientLight = Color.Lerp(startColour, endColour, weight);	
			
			yield return typeof(WaitForEndOfFrame);
		}
		shifting = false;
	}	
}
