/*
 * While another body stays in contact and its origin is higher than this object's, sends that body
 * HitBalanceObject with this transform.
 */
using UnityEngine;

[System.Serializable]
public class BalanceObject : MonoBehaviour
{
	public float horizontalTolerance = 0.5f;
	public float balanceProportion = 1.0f;
	
	
	public virtual void OnCollisionStay( Collision hit  ){
		float deltaY = hit.transform.position.y - transform.position.y;
			if (deltaY > 0) {
				hit.gameObject.SendMessage ("HitBalanceObject", transform, SendMessageOptions.DontRequireReceiver);
			}
	}
	
	public virtual void Main()
	{
	}
	
}
