/*
 * On start, makes every rigidbody on this object and its children kinematic.
 */
using UnityEngine;

[System.Serializable]
public class FreezeChildren : MonoBehaviour
{
	
	virtual public void Start()
	{
	
		foreach(Rigidbody child in this.GetComponentsInChildren(typeof(Rigidbody)))
			child.isKinematic=true;
	
	}
}
