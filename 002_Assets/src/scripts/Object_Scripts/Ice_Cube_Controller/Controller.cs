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
		if (Physics.Raycast(new Vector3(t.position.x, t.position.y-1, t.position.z), -t.up, out hit, 1.5f, (int)collidingLayers)){
			t.rotation = Quaternion.FromToRotation(Vector3.up, hit.normal);
		}
	}

	void  OnCollisionStay ( Collision hit  ){
		for (int pinte=0, pinte_max=hit.contacts.Length; pinte<pinte_max; pinte++){
			if (Mathf.Abs(hit.contacts[pinte].normal.x) <= 0.01f){continue;}
			if (Util.VectorsAreSame(t.up, hit.contacts[pinte].normal ) ){continue;}
			if (Util.IsKnight(hit.contacts[pinte].otherCollider) ){continue;}
			((Component)this).rigidbody.velocity = Vector3.zero;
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
