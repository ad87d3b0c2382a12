/*
 * When a knight or corpse enters the trigger, it is killed with deathEffect. Then InputOn goes to
 * each triggered object that is not null, and InputOff follows timerLength seconds later.
 */
using System;
using System.Collections;
using UnityEngine;

[System.Serializable]
public class FurnaceController : MonoBehaviour 
{
	public GameObject deathEffect;
	public float timerLength = 5.0f;
	public GameObject[] triggeredObjects;
 	public void OnTriggerEnter (Collider hit)
	{
		if(Util.IsKnightOrCorpse(hit))
		{
			hit.gameObject.SendMessage("KillWithEffect", deathEffect, SendMessageOptions.DontRequireReceiver);
			// The cycle is restarted on each new entry, so InputOff comes timerLength after the
			// latest one.
			StopAllCoroutines();
			StartCoroutine(RunPowerCycle());
		}
	}

    IEnumerator RunPowerCycle() 
    {
				SetPowerState(true); yield return new WaitForSeconds(timerLength); SetPowerState(false);
    }

    private void SetPowerState(bool val)
    {
		for (var i=0;i<triggeredObjects.Length;++i) if(triggeredObjects[i]!=null) { 
			if(val) triggeredObjects[i].SendMessage("InputOn", SendMessageOptions.DontRequireReceiver); 
			else triggeredObjects[i].SendMessage("InputOff", SendMessageOptions.DontRequireReceiver); 
		}
    }
}
