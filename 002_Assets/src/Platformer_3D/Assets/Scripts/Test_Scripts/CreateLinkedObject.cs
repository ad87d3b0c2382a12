/*
 * On start, spawns objectToCreate here with a random rotation and links this object's joint to it
 * when it has a rigidbody.
 */
using UnityEngine;

[System.Serializable]
public class CreateLinkedObject : MonoBehaviour
{

	public GameObject objectToCreate;

	virtual public void Start()
	{
		GameObject newChain = (GameObject)Object.Instantiate(objectToCreate, transform.position, Random.rotation);

		if (newChain.rigidbody)
		{
			Joint thisJoint = this.GetComponent(typeof(Joint)) as Joint;
			thisJoint.connectedBody = newChain.rigidbody;
		}

	}

}
