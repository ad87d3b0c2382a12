using System;
using UnityEngine;

//setting up a fog plane to follow alongside the player...
//as in, follow the z axis of the Camera
[Serializable]
public class CameraFog : MonoBehaviour
{
	
	public float baseCameraDistance;

	public float initialLinearFogMin;
	public float initialLinearFogMax;

	public float fogStart;
	public float fogEnd;

	/** This function initializes the camera distance. */
	public CameraFog()
	{
		baseCameraDistance = 30;
	}

	/** This function stores the original fog start and end distances
		into variables. */
	public virtual void Start ()
	{
		//save original values
		initialLinearFogMin = RenderSettings.fogStartDistance;
		initialLinearFogMax = RenderSettings.fogEndDistance;
	} 

	/** This function updates the RenderSettings.fogStartDistance and
		the RenderSettings.fogEndDistance according to a fog plane
		object which is tied to the camera. */
	public virtual void Update ()
	{
        //then, calculate change and add that to the initial values
		fogStart = RenderSettings.fogStartDistance =  initialLinearFogMin - (baseCameraDistance + transform.position.z);
		fogEnd = RenderSettings.fogEndDistance =  initialLinearFogMax - (baseCameraDistance + transform.position.z);
	}
}
