using UnityEngine;

[AddComponentMenu("Scripts/Trap Scripts/Death Dismember Trigger")]
[System.Serializable]
public class DeathDismemberTrigger : MonoBehaviour {
	
	public float tangentialForce = 10;
	
	public Transform effect;
	public float effectDelay = .1f;
	
	private float nextEffect;
	
	/// <summary>
	/// Dismembers whatever stays inside the trigger.
	/// </summary>
    public virtual void OnTriggerStay(Collider hit) 
	{
		// skip if we hit a trigger
		if(hit.collider.isTrigger) return;
		
		// send message
		hit.gameObject.BroadcastMessage("Dismember", SendMessageOptions.DontRequireReceiver);
		
		// after we've sent the message, spawn the effect (delayed)
		if(effect && Time.time > nextEffect)
		{
			// spawn point, midway between trigger and character
			Vector3 spawnPoint = (hit.transform.position + transform.position)/2.0f;
			
			Vector3 deltaP = (hit.transform.position - transform.position);
			Quaternion rotation = Quaternion.LookRotation(deltaP); // look from the self to the target
			
			Object.Instantiate(effect, spawnPoint, rotation);
			nextEffect = Time.time + effectDelay;
		}
		
		// add tangential force if theres a rigidbody
		if(hit.gameObject.rigidbody)
		{
			Vector3 pointInMyCoords = transform.InverseTransformPoint(hit.gameObject.rigidbody.position);
			Vector3 dir = (new Vector3(pointInMyCoords.y, -pointInMyCoords.x, 0)).normalized;
			Vector3 localForce = dir*tangentialForce;
			hit.gameObject.rigidbody.AddForce(transform.TransformDirection(localForce), ForceMode.Force);
		}
		
	}
	
	/// <summary>
	/// Draws the visual aid to help level designers.
	/// </summary>
	public virtual void OnDrawGizmos()
	{
		Gizmos.DrawIcon(transform.position, "Skull And Crossbones Icon.tif");
	}
}
