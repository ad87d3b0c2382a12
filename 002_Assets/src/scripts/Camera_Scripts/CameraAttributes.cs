using System;
using UnityEngine;

/** A script to quickly describe and change parameters of the camera. */
[AddComponentMenu("Scripts/Camera Scripts/Camera Attributes")]
[Serializable]
public class CameraAttributes
{
	/** The height above the target that the camera should be. */
	public float height;
	/** How far behind the target the camera should be placed. */
	public float distance;
	/** How far forward the camera should look based on the
	    target's velocity. */
	public float velocityLookAhead;
	/** The maximum distance from the target that the camera can be
	    moved by the velocity look ahead functionality. */
	public Vector2 maxLookAhead;
	/** How fast the camera follows the target. */
	public float followSpeed;

	/** This function sets up the default attributes. */
	public CameraAttributes ()
	{
		distance = 15f;
		velocityLookAhead = .15f;
		maxLookAhead = new Vector2 (3, 3);
		followSpeed = 4;
	}

	/** This function transitions from one set of camera
	    attributes to another. The input variable t should be
		between zero and one. Via Linear Interpolation */
	public static CameraAttributes Lerp (CameraAttributes from, CameraAttributes to, float t)
	{
		CameraAttributes attr = new CameraAttributes();
		attr.height    = Mathf.Lerp   (from.height, to.height, t);
		attr.distance  = Mathf.Lerp   (from.distance, to.distance, t);
		attr.velocityLookAhead = Mathf.Lerp (from.velocityLookAhead, to.velocityLookAhead, t);
		attr.maxLookAhead = Vector2.Lerp (from.maxLookAhead, to.maxLookAhead, t);
		attr.followSpeed = Mathf.Lerp (from.followSpeed, to.followSpeed, t);

		return attr;
	}
}
