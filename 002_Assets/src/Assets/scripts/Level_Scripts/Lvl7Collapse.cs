/*
 * The first input breaks the structure apart, and later calls are ignored. Each rigidbody in it is
 * detached, made dynamic and blown outward. Then an optional effect spawns, the camera shakes and
 * the animation plays.
 */
using UnityEngine;

[System.Serializable]
public class Lvl7Collapse : MonoBehaviour
{
	
	public Transform dragon;
	public Transform collapseEffect;
	public float explosionForce;
	public float explosionRadius;
	private bool fired;

	public virtual void InputOn()
	{
		if (fired)
			return;

		fired = true;

		foreach (Transform child in transform.GetComponentsInChildren(typeof(Transform)))
		{
			if (child.rigidbody)
			{
				// Once unparented, the pieces no longer follow this transform.
				child.transform.parent = null;
				child.rigidbody.isKinematic = false;
				child.rigidbody.AddExplosionForce(explosionForce, transform.position, explosionRadius, 0, ForceMode.Impulse);
			}
		}

		if (collapseEffect)
			Object.Instantiate(collapseEffect, transform.position, transform.rotation);

		Camera.main.SendMessage("Shake", ShakeStyle.Omni);
		animation.Play();
	}
}
