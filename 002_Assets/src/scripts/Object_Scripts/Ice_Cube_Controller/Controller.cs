/*
 * Keeps an ice cube tilted to the ground beneath it and reports through CanMove whether a side
 * contact is blocking it.
 */
using UnityEngine;

using UnityScript.Lang;

[AddComponentMenu("Scripts/Object Scripts/Ice Cube Controller")]
public class IceCubeController : Controller {
	public  LayerMask collidingLayers;
	 
	private  bool  canMove =  true;
	 
	public virtual void  Start (){
		t = transform;
	}

	void  Update (){
		RaycastHit  hit;
		// The ray starts one unit below the pivot and reaches 1.5 units further along the cube's
		// own down direction.
		if (Physics.Raycast(new Vector3(t.position.x, t.position.y-1, t.position.z), -t.up, out hit, 1.5f, (int)collidingLayers)){
			t.rotation = Quaternion.FromToRotation(Vector3.up, hit.normal);
		}
	}

	void  OnCollisionStay ( Collision hit  ){
		for (int i=0, contactCount=hit.contacts.Length; i<contactCount; i++){
			// Blocking needs a contact whose normal has a real x part, is not the cube's own up
			// and is not the knight. The first such contact zeroes velocity; with none, canMove
			// returns to true.
			if (Mathf.Abs(hit.contacts[i].normal.x) <= 0.01f){continue;}
			if (Util.VectorsAreSame(t.up, hit.contacts[i].normal ) ){continue;}
			if (Util.IsKnight(hit.contacts[i].otherCollider) ){continue;}
			rigidbody.velocity = Vector3.zero;
			canMove = false;
			return;
		}
		canMove = true;
	}
	 
	public virtual bool CanMove (){
		return canMove;
	}
	 
	private  Transform t;
}
