/*
 * Reports this object as a hang point through HitHangableObject to any collider that stays
 * touching it. The report is sent only while the collider lies strictly within both tolerances of
 * this transform plus offset.
 */
using UnityEngine;

using UnityScript.Lang;

public class HangableObject : MonoBehaviour {
	public  Vector3 offset;
	public  float verticalTolerance =  0.5f;
	public  float horizontalTolerance =  0.5f;
	
	void  OnTriggerStay ( Collider hit  ){
		Vector3 difference = hit.transform.position - (transform.position + offset);
		if (Mathf.Abs(difference.x) >= horizontalTolerance)
			return;
		if (Mathf.Abs(difference.y) >= verticalTolerance)
			return;
		hit.gameObject.SendMessage("HitHangableObject", transform, SendMessageOptions.DontRequireReceiver);
	}
	
	void  OnCollisionStay ( Collision hit  ){
		OnTriggerStay(hit.collider);
	}
}
