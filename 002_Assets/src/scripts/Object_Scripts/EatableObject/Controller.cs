/*
 * Eat removes this game object from the scene once the current frame's updates finish.
 */
using UnityEngine;

using UnityScript.Lang;

public class EatableObject : MonoBehaviour {
	
	public virtual void  Eat (){
	 	UnityEngine.Object.Destroy(gameObject);
	}
}
