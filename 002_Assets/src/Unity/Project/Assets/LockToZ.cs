using UnityEngine;

[ExecuteInEditMode]
public class LockToZPlane : MonoBehaviour {
	
	// Update is called once per frame
	public void Update () {
		if(float.Parse(transform.position.z.ToString("f5")) != 0){
			Vector3 position = transform.position;
			position.z = 0;
			transform.position = position;
		}
	}
}
