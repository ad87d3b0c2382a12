/*
 * Relays AttachBody, Burn and KillWithEffect from a child body part to its parent via SendMessage
 * until LimbDisconnected clears that parent, while Dismember instead jolts this part's own
 * rigidbody.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Scripts/Character Scripts/Corpse Child Message Handler")]
public class CorpseChildMessageHandler : MonoBehaviour
{
	public Transform parent;
	private float dismemberVelocity = 0;
	private float dismemberTorque = 10.0F;
	
	void Update ()
	{
	}

	void AttachBody (Transform obj)
	{
		if (parent) {
			parent.SendMessage ("AttachBody", obj);
		}
	}
	
	void Burn ()
	{
		// Pass burn onto parent if has one
		if (parent) {
			parent.SendMessage ("Burn");
		}
	}
	
	void Dismember ()
	{
		// Apply physics force when unparenting
		if (rigidbody) {
			rigidbody.AddForce (Random.insideUnitSphere * dismemberVelocity, ForceMode.VelocityChange);
			// The random unit-sphere vector times 10 gives an angular velocity change of at most
			// 10 rad/s, whatever the mass.
			rigidbody.AddTorque (Random.insideUnitSphere * dismemberTorque, ForceMode.VelocityChange);
		}
	}
	
	void KillWithEffect (GameObject effect)
	{
		if (parent) {
			parent.SendMessage ("KillWithEffect", effect);
		}
	}
	
	void LimbDisconnected ()
	{
		// With parent null, every later relay is skipped.
		parent = null;
	}
}
