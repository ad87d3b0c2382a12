/*
 * Burn hands the object to physics by making its Rigidbody non-kinematic and, when destroyObject
 * is set, destroys it after fadeTime seconds.
 */
using UnityEngine;

using UnityScript.Lang;

public class DestructableObject : MonoBehaviour {
	public  bool  destroyObject =  true;
	public  float  fadeTime =  1.0f;
	
	public virtual void  Burn (){
		if (gameObject.rigidbody)
			gameObject.rigidbody.isKinematic = false;
		if (destroyObject) 
			UnityEngine.Object.Destroy(gameObject, fadeTime);
	}
}
