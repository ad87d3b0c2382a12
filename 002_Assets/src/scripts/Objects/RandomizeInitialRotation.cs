/*
 * Rotates this object by a random angle from 0 to 360 degrees about the chosen axis when Main is
 * called.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu ("Scripts/Objects/Randomize Initial Rotation")]
public class RandomizeInitialRotation : MonoBehaviour {
	public RotateAxis rotationAxis = RotateAxis.Z;
	private Vector3 rotationVector = Vector3.zero;
	
	public void Main(){
		// The enum's integer value picks the Vector3 component, which accepts only 0, 1 or 2.
		rotationVector[ ( int )rotationAxis ] = UnityEngine.Random.value * 360; 
		transform.Rotate(rotationVector);
	}
}
