/*
 * Keeps a spawned copy of a prefab riding on this object during each moving-platform cycle, then
 * drops it when the cycle ends. Begin parents the copy here and hinges it to the parent's
 * rigidbody if both exist. End detaches it, removes its hinge and destroys it after killDelay
 * seconds. Awake must run first to cache t.
 */
using UnityEngine;

[System.Serializable]
public class MovingPlatformDropper : MonoBehaviour {
	[SerializeField]
	GameObject objectToCreate;
	[SerializeField]
	float killDelay = 10;
	
	private GameObject createdObject;
	private Transform t;
	
	public bool createOnAwake = true;
	
	public void Awake(){
		t = transform;
	}
	
	public void MovingPlatformCycleBegin () {
		CreateObject();
	}
	
	public void MovingPlatformCycleEnd (){
		if (createdObject) {
			createdObject.transform.parent = null;
			
			if (createdObject.hingeJoint) 
				GameObject.DestroyImmediate(createdObject.hingeJoint);
			
			Destroy (createdObject, killDelay);
		}
	}
	
	public void CreateObject () {
		createdObject = Instantiate(objectToCreate, t.position, t.rotation) as GameObject;
		createdObject.transform.parent = t;
		
		if (createdObject.hingeJoint && t.parent && t.parent.rigidbody)
			createdObject.hingeJoint.connectedBody = t.parent.rigidbody;
	}
}
