using System;
using UnityEngine;

/** A script used to gradually change between different sets of camera attributes */
[AddComponentMenu("Scripts/Camera Scripts/Camera Bounds")]
[Serializable]
public class CameraBounds : Controller
{
	/// <summary>
	/// This is the direction the camera bounds transition in.
	/// </summary>
	[Serializable]
	public enum Direction
	{
		Horizontal,
		Vertical
	}

	/** The camera bounds in the editor. */
	[SerializeField]
	private Rect bounds = new Rect(-5,-5,10,10);

	/** Is the object currently enabled at start? */
	[SerializeField]
	private bool startEnabled = true;

	/** The main camera's script to alter the camera's parameters. */
	private CameraScrolling cameraScript;

	/** The most recent collider to interact with the camera bounds. */
	private Collider currentCollider;

	/** The array of all colliders currently interacting with the camera bounds. */
	private UnityScript.Lang.Array colliderCount = new UnityScript.Lang.Array();

	/** The color to display as a gizmo in the sceneview. */
	private Color sceneViewDisplayColor = new Color(1,1,1,1);

	/** Is a gradual change of camera attributes occurring? */
	[SerializeField][HideInInspector]
	private bool gradualChange = false;

	/** The end camera attributes to use for the gradual change. */
	[SerializeField][HideInInspector]
	private CameraAttributes endAttributes = new CameraAttributes();

	/** The direction on which to base the gradual change. */
	[HideInInspector][SerializeField]
	public Direction changeDir = Direction.Horizontal;
	

	/** A getter function to return the camera bounds rectangle. */
	public virtual Rect GetBounds()
	{
		return new Rect(this.bounds);	
	}

	/** A setter function to set the bounds variable.
		@param newRect A new rectangle to put as the attribute. */
	public virtual void SetBounds(Rect newRect)
	{
		bounds = new Rect(newRect);	
	}

	/** A getter function to return the gradual change boolean. */
	public virtual bool GetGradualChange()
	{
		return gradualChange;	
	}

	/** A setter function to set the gradual change boolean.
		@param input A new boolean value to insert. */
	public virtual void SetGradualChange(bool input)
	{
		gradualChange = input;	
	}

	/** A getter function to return the end camera attributes object. */
	public virtual CameraAttributes GetEndCameraAttributes()
	{
		return endAttributes;	
	}

	/** A setter function to set the end camera attributes.
		@param input A new camera attributes object to put in the end attributes object. */
	public virtual void SetEndCameraAttributes(CameraAttributes input)
	{
		endAttributes = input;	
	}

	/** A getter function to return the camera bounds' change direction. */
	public virtual Direction GetChangeDirection()
	{
		return changeDir;
	}

	/** A setter function to set the change direction. */
	public virtual void SetChangeDirection(Direction input)
	{
		changeDir = input;	
	}

	/** Initialize the camera script. */
	public virtual void Start ()
	{
		cameraScript = (CameraScrolling)Camera.mainCamera.GetComponent(typeof(CameraScrolling));
	}

	/** If the main character collides with the camera bounds
		object then set the camera bounds to the camera script.
		@param hit The main character's collider. */
	public virtual void OnTriggerEnter(Collider hit)
	{
		if(!Util.IsKnight(hit))
			return;
		Rect newBounds = new Rect(bounds);
		newBounds.center = newBounds.center + (Vector2)transform.position;
		cameraScript.SetBounds( newBounds );
		if( cameraAttributes != null)
			cameraScript.SetAttributes( cameraAttributes );
		colliderCount.Push(hit);
		if(!currentCollider)
			currentCollider = hit;
	}

	/** If the main character exits the camera bounds
		then reset the bounds so can be changed by other
		collisions.
		@param hit The main character's collider. */
	public virtual void OnTriggerExit(Collider hit)
	{
		if(!Util.IsKnight(hit))
			return;
		if(hit != currentCollider)
			return;
		colliderCount.Remove(hit);
		cameraScript.ResetBounds();
		cameraScript.ResetAttributes();
	}
	
	public virtual void OnTriggerStay(Collider hit)
	{
		if(!Util.IsKnight(hit))
			return;
		if(!gradualChange)
			return;
		float lerpPercentage = GetPassThroughPercentage(hit.transform.position);
		CameraAttributes lerpedAttr = CameraAttributes.Lerp( cameraAttributes, endAttributes, lerpPercentage );
		cameraScript.SetAttributes( lerpedAttr );
	}

	public virtual float GetPassThroughPercentage(Vector3 position)
	{
		int dirIndex = 0;
		if(changeDir == Direction.Vertical)
			dirIndex = 1;
		float widthOfChange = ((BoxCollider)collider).size[dirIndex];
		float min = transform.position[dirIndex] - widthOfChange/2; //The starting point of the gradual change based on the direction
		float percentThrough = (min-position[dirIndex])/widthOfChange;
		return Mathf.Clamp01(Mathf.Abs(percentThrough));
	}

	/** If there's input from the player, activate the collider. */
	public virtual void InputOn()
	{
		collider.enabled = !startEnabled;
		if(!collider.enabled)//Reset bounds when deactivating collider
		{
			colliderCount.Clear();
			cameraScript.ResetBounds();
			cameraScript.ResetAttributes();
		}
	}

	/** If there's input from the player, deactivate the
		collider. */
	public virtual void InputOff()
	{
		collider.enabled = startEnabled;
		if(!collider.enabled)//Reset bounds when deactivating collider
		{
			colliderCount.Clear();
			cameraScript.ResetBounds();
			cameraScript.ResetAttributes();
		}
	}

	/** Draw the camera bounds in the Scene view as a gizmo. */
	public virtual void OnDrawGizmosSelected()
	{
		if(bounds != null)
		{
			Gizmos.color = sceneViewDisplayColor;
			Vector3 topLeft = new Vector3(bounds.xMin, bounds.yMax,0);
			Vector3 bottomLeft = new Vector3(bounds.xMin, bounds.yMin,0);
			Vector3 topRight = new Vector3(bounds.xMax, bounds.yMax,0);
			Vector3 bottomRight = new Vector3(bounds.xMax, bounds.yMin,0);
			topLeft += transform.position;
			bottomLeft += transform.position;
			topRight += transform.position;
			bottomRight += transform.position;
			Gizmos.DrawLine(topLeft,bottomLeft);
			Gizmos.DrawLine(bottomLeft, bottomRight);
			Gizmos.DrawLine(bottomRight, topRight);
			Gizmos.DrawLine(topRight, topLeft);
		}
	}
}
