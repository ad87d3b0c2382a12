/*
 * Sends OnDeath to whatever enters this trigger and draws a skull gizmo at its position.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Trap Scripts/Death No Body Trigger")]
[System.Serializable]
public class DeathNoBodyTrigger : MonoBehaviour {
	
	public virtual void OnTriggerEnter(Collider other) 
	{
		// Objects without an OnDeath handler are skipped without an error.
		other.gameObject.SendMessage("OnDeath", SendMessageOptions.DontRequireReceiver);
	}
	
	public virtual void OnDrawGizmos()
	{
		Gizmos.DrawIcon(transform.position, "Skull And Crossbones Icon.tif");
	}
}
