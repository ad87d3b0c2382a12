/*
 * Makes this checkpoint the knight's respawn point when the knight enters its trigger, and
 * messages the previous spawn point to switch off. Each switch animates the child PedestalRays
 * height up or down. The current flag stops repeat entries from reactivating it.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
[AddComponentMenu("Scripts/Trap Scripts/Checkpoint")]
public class Checkpoint : MonoBehaviour
{
	private bool current;
	
	private KnightController knight;
	
	private Transform rays;
	private float raysEnd = 0.1f;

	public virtual void Awake () 
	{
		rays = Util.FindChildRecursive(this.transform, "PedestalRays");
		Vector3 scale = rays.localScale;
		scale.y = raysEnd;
		rays.localScale = scale;
	}

	public virtual void OnTriggerEnter(Collider hit){
			if(current){
				return;
			}
			if( !Util.IsKnight( hit ) )
			{
				return;
			}
			InputOn();
	}
	
	public virtual void InputOn(){
		if(!knight){
			knight = GameObject.FindWithTag("Player").GetComponent<KnightController>();
		}
		// The old spawn point gets InputOff before being replaced, so a checkpoint there lowers
		// its rays and clears its flag.
		knight.spawnPoint.BroadcastMessage("InputOff", SendMessageOptions.DontRequireReceiver);
		knight.spawnPoint = transform;
		foreach( Transform myTransform in transform ){
			myTransform.BroadcastMessage("InputOn", SendMessageOptions.DontRequireReceiver);
		}
		raysEnd = 4.1f;
		StartCoroutine("ScaleRays");
		audio.Play();
		current = true;
	}
	
	public virtual void InputOff(){
		raysEnd = 0.1f;
		StartCoroutine("ScaleRays");
		current = false;
	}
	
	public virtual IEnumerator ScaleRays()
	{
		//Make scaling the same regardless of current size.
		float j = 0.0f;
		float raysStart = rays.localScale.y;
		while(j < 1.0f){
		    // At a rate of 3.5, j reaches 1 in about 0.29 seconds, whatever the starting height.
		    j += Time.deltaTime * 3.5f;
		    Vector3 scale = rays.localScale;
		    scale.y = Mathf.Lerp(raysStart, raysEnd, j);
		    rays.localScale = scale;
		    yield return null;
		}
	}
}
