/*
 * Sends HitGrabbableObject with this transform to bodies that touch or overlap it at a set height
 * below it.
 */
using UnityEngine;

[System.Serializable]
public class ClingableObject : MonoBehaviour
{
	public float verticalTolerance = 0.5f;
	
	public virtual void OnTriggerStay( Collider hit  ){
		if( !enabled )
		{
			return;
		}
		// The +1.5 offset centres the test 1.5 units below. With a tolerance of 0.5, the hit must
		// be between 1 and 2 units lower.
		float deltaY = hit.transform.position.y - transform.position.y + 1.5f;

		if (Mathf.Abs(deltaY) < verticalTolerance) {
			hit.gameObject.SendMessage("HitGrabbableObject",
				transform, SendMessageOptions.DontRequireReceiver);
		}
	}

	public virtual void OnCollisionStay(Collision hit){
		if( !enabled )
		{
			return;
		}
		OnTriggerStay(hit.collider);
	}
	
	public virtual void Main()
	{
	}
	
}
