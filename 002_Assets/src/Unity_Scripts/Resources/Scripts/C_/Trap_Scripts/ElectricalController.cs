/*
 * Runs an electric trap that is switched on and off by enabling or disabling its conductor, line
 * renderer and collider together. Awake caches these three components, so it has to run before
 * anything else uses them. InputOn and InputOff both read startAsStopped, so any input moves the
 * trap away from its starting state.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Scripts/Trap Scripts/Electrical Controller")]

public class ElectricalController : Controller, ITrap
{
	private LineRenderer lightning;
	private ElectricConductor directCurrent;
	private Collider trigger;
	public bool startAsStopped = true;

	public virtual void Awake ()
	{
		lightning = (LineRenderer) GetComponent(typeof(LineRenderer));
		directCurrent = (ElectricConductor) GetComponent(typeof(ElectricConductor));
		trigger = (Collider) GetComponent(typeof(Collider));
			
		// While stopped, the collider is disabled, so OnTriggerEnter does not fire.
		if(startAsStopped)
			StopCurrent();
		else
			StartCurrent();
	}

	public virtual void OnTriggerEnter (Collider hit)
	{
		//Check to see if the object is already connected to us
		if(directCurrent.ConnectedToObject(hit.gameObject))
			return;

		//Electrocute the object, then look through what it touches for a platform to connect to
		Transform connections = directCurrent.Electrocute(hit.transform);
		// Objects that are not knights are still electrocuted, but they never get linked to a
		// platform.
		if (!Util.IsKnight(hit)) return;
		GameObject possibleConnection = null;
		// Only the direct children of the returned transform are checked, and the first one named
		// "Platform" is used.
		foreach (Transform c in connections)
		{
			if (c.gameObject.name == "Platform")
			{
				possibleConnection = c.gameObject;
				break;
			}
		}
		ElectricConductor possibleConnectionConductor = null;
		if (possibleConnection)
			possibleConnectionConductor = (ElectricConductor) possibleConnection.GetComponent(typeof(ElectricConductor));
		//The platform must be conductive
		if(possibleConnectionConductor)
		{
			//Let's make us a connection!
			directCurrent.AddToArray(possibleConnection);
			// The link is added on both sides, so each conductor lists the other.
			possibleConnectionConductor.AddToArray(gameObject);
			print("Adding new conductor, power = " + possibleConnectionConductor.CheckForSource() + " and number of links is " + possibleConnectionConductor.connectedConductors.Count);
		}
    }

	public virtual void StartCurrent ()
	{
		directCurrent.enabled = true;
		lightning.enabled = true;
		trigger.enabled = true;
	}

	public virtual void StopCurrent ()
	{
		directCurrent.enabled = false;
		lightning.enabled = false;
		trigger.enabled = false;
	}

	public virtual void InputOn()
	{
		// With startAsStopped true, InputOn starts the current; with it false, InputOn stops it.
		if(startAsStopped)
			StartCurrent();
		else
			StopCurrent();
	}

	public virtual void InputOff()
	{
		if(startAsStopped)
			StopCurrent();
		else
			StartCurrent();
	}
}
