using UnityEngine;

[System.Serializable]
public class IgnoreCollisionsInChildren : MonoBehaviour
{
	public float drag;
	public IgnoreCollisionsInChildren()
	{
		drag = 5;
	}
	public virtual void Start()
	{
		// Get all colliders on this object and its active descendants
		object[] colliders = GetComponentsInChildren(typeof(Collider));

		// For each collider pair, disable collisions
		foreach (Collider collider1 in colliders) {
			foreach (Collider collider2 in colliders) {
				//this is just me being lazy (the inner loop runs twice as much)
				if (collider1.rigidbody)
					collider1.rigidbody.drag = drag;
				if (collider1 != collider2)
					Physics.IgnoreCollision(collider1, collider2);
			}
		}
	}
}
