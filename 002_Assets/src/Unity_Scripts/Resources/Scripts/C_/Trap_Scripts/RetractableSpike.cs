using System.Collections.Generic;

using UnityEngine;

[System.Serializable]
[AddComponentMenu("Scripts/Traps/Retractable Spike")]
[RequireComponent(typeof(BoxCollider))]
[RequireComponent(typeof(Rigidbody))]
public class RetractableSpike : MonoBehaviour, ITrap
{
	/// <summary>
	/// Tag for whether or not the spike initially starts in the retracted state
	/// </summary>
	public bool startRetracted = false;
	/// <summary>
	/// Using Unity's Lerp, specifies the spike height when retracted
	/// </summary>
	public float retractedHeight = -1.0f;
	/// <summary>
	/// Tells the script which mesh to lerp up and down (note that it assumes the mesh is in the center of the main object!
	/// </summary>
	public Transform spikeMeshObject;
	/// <summary>
	/// Specify a curve to control the visual aspects of the opening/closing spike motion
	/// Starts at 0, ends at 1, whatever else you throw at it
	/// </summary>
	public AnimationCurve extensionCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
	/// <summary>
	/// How long should it take to go between retracted and extended? (Curve output will determine visuals)
	/// </summary>
	public float extensionTime = 0.5f;
	/// <summary>
	/// The retracted state as of the last check, used to detect a change
	/// </summary>
	private bool oldRetracted = true;
	/// <summary>
	/// Prevents death when retracted
	/// </summary>
	private bool ignoreCollisions;
	/// <summary>
	/// Where the dead people and things are
	/// </summary>
	private List<Transform> attachedObjects = new List<Transform>();
	/// <summary>
	/// Things touching the spike while it is retracted
	/// </summary>
	private List<Transform> triggerContacts = new List<Transform>();
	private float extensionPosition = 1.0f;
	private Rigidbody rb;
	private BoxCollider c;
	private float originalSpikeHeight;
	
	public void Awake ()
	{
		rb = rigidbody;
		//Allow for use of non-boxiforms at later date
		c = collider as BoxCollider;
		//Set ignore collisions to startRetracted
		ignoreCollisions = startRetracted;
		//Store the original spike height for storage
		originalSpikeHeight = spikeMeshObject.localPosition.z;
	}
	
	public void OnTriggerEnter (Collider hit)
	{
		//First off, only knights and corpses that aren't already dying count
		if (!Util.IsKnightOrCorpse(hit.transform))
			return;
		if (hit.gameObject.name.Contains("00"))
			return;
		if(Util.IsKnightDying(hit.transform))
			return;
			
		//Assign friendly reference
		Transform colliderTransform = hit.transform;
		//If we're not ignoring collisions
		if(!ignoreCollisions)
			//Kill it!
			colliderTransform.SendMessage("AttachBody", transform, SendMessageOptions.DontRequireReceiver);
		else
		{
			//Remember it so it can be impaled when the spike extends
			if(!triggerContacts.Contains(colliderTransform))
				triggerContacts.Add(colliderTransform);
		}
	}
	
	public void OnTriggerExit (Collider hit)
	{
		//Again, we don't care about harming ghosts...literally
		if (!Util.IsKnightOrCorpse(hit.transform))
			return;
		if (hit.gameObject.name.Contains("00"))
			return;
		if(Util.IsKnightDying(hit.transform))
			return;
			
		//Assign friendly reference
		Transform colliderTransform = hit.transform;
		//Forget it, it has left the spike
		triggerContacts.Remove(colliderTransform);
	}
	
	public void RegisterAttachedObject (Transform attachedObject)
	{
		attachedObjects.Add(attachedObject);
	}
	
	public void FixedUpdate ()
	{
		UpdateSpikePosition();
		//Let's see what's hidden inside our parameter a look-back variable
		if(startRetracted != oldRetracted)
		{
			//Flip it!
			if(startRetracted)
				Retract();
			else
				Extract();
			//Reset our comparison parameter for the next check
			oldRetracted = startRetracted;
		}
	}
	
	public void UpdateSpikePosition()
	{
		//Get MVA curve output for the current point *from 0 to 1*
		extensionPosition += (Time.deltaTime/extensionTime)*(startRetracted ? -1 : 1);
		extensionPosition = Mathf.Clamp01(extensionPosition);
		//Determine the actual height the spike will be at (lerp from retracted to original)
		float newSpikeHeight = Mathf.Lerp(retractedHeight, originalSpikeHeight, extensionCurve.Evaluate(extensionPosition));
		//Get its current x/y and adapt them with new z
		Vector3 localSpikePosition = spikeMeshObject.transform.localPosition;
		localSpikePosition.z = newSpikeHeight;
		//Apply the new local position
		spikeMeshObject.transform.localPosition = localSpikePosition;
	}
	
	public void Retract()
	{
		foreach(Transform deadMeat in attachedObjects)
		{
			if(deadMeat)
			{
				deadMeat.SendMessage("Detach");
			}
		}
		attachedObjects.Clear();
		ignoreCollisions = true;
	}
	
	public void Extract ()
	{
		foreach(Transform safeMeat in triggerContacts.ToArray())
		{
			if(safeMeat)
			{
				safeMeat.SendMessage("AttachBody", transform, SendMessageOptions.DontRequireReceiver);
			}
			else
				triggerContacts.Remove(safeMeat);
		}
		ignoreCollisions = false;
	}

	public void InputOn()
	{
		startRetracted = !startRetracted;
	}

	public void InputOff()
	{
		startRetracted = !startRetracted;
	}
}
