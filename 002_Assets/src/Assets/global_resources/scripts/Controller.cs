/*
 * Unity component that only carries a public CameraAttributes reference, editable in the
 * inspector.
 */
using UnityEngine;

[System.Serializable]
public class Controller : MonoBehaviour {

	public CameraAttributes cameraAttributes;
	
}
