using UnityEngine;

[System.Serializable]
[AddComponentMenu("Scripts/Character Scripts/Dismember Handler")]
// Only disconnect limbs that have a reference to this script
public class DismemberHandler : MonoBehaviour
{
	// Chance that the limb will be dismembered
	public float dismembermentChance = 0.1f;
	public float velocity = 10.0f;
	public float torque = 360.0F;
	public Transform effect;

	bool dismembered;
	
	// Apply physics force on connected joint and remove it
	void Dismember ()
	{
		// Decide if we do anything with the event
		if (dismembered) {
			return;
		} else if (Random.value > dismembermentChance) {
			return;
		}
		
		// Spawn effect
		if (effect) {
			Transform newEffect = (Transform)Instantiate (effect, Vector3.zero, Quaternion.identity);
			newEffect.transform.parent = transform;
			newEffect.transform.localPosition = Vector3.zero;
		}
		
		// Find the joint to disintegrate
		Joint joint = (Joint)GetComponent (typeof(Joint));
		Destroy (joint);

		// Apply random force
		rigidbody.AddForce (Random.insideUnitSphere * velocity, ForceMode.VelocityChange);
		rigidbody.AddTorque (Random.insideUnitSphere * torque, ForceMode.VelocityChange);
		
		// Prevent collisions on the dismembered limb and all wacky physics for its children
		foreach (Rigidbody rigified in this.rigidbody.gameObject.GetComponentsInChildren(typeof(Rigidbody))) {
			rigified.gameObject.layer = 17;
			// Tell the child it no longer has a parent to pass messages to
			rigified.SendMessage ("LimbDisconnected", SendMessageOptions.DontRequireReceiver);
		}
		
		// Move the limb itself to the same layer
		this.rigidbody.gameObject.layer = 17;
		
		// Finish up
		dismembered = true;
	}
}
