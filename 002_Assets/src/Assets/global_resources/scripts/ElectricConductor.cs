using UnityEngine;
using System.Collections;

/// <summary>
/// Electric conductor.
/// 
/// Conductors that touch each other are linked into a network.
/// A knight touching a conductor is electrocuted and leaves a body that conducts as well.
/// A recursive search through the links finds out whether the network reaches an enabled ElectricalController.
/// </summary>
[AddComponentMenu("Scripts/Trap Scripts/Electrocuter")]
[System.Serializable]
public class ElectricConductor : MonoBehaviour 
{	
	/// <summary>
	/// Holds the GameObjects of touching conductors. Links are always added and removed in pairs,
	/// one on each side, so both ends agree.
	/// </summary>
	public ArrayList connectedConductors;
	/// <summary>
	/// Marks the nodes on the current search path so that a loop in the network cannot recurse
	/// forever. It is cleared again before every return from CheckForSource.
	/// </summary>
	public bool visitedInSearch = false;

	public ElectricConductor()
	{
		connectedConductors = new ArrayList();
	}
	
	// Use this for initialization
	public virtual void Start () 
	{
	}
	
	public virtual void OnCollisionEnter(Collision hit) 
	{
		
		//kills knights, and leaves a body, and enables electricity over it.
		//This lets it act like a conductor for other connected bodies.
		
		Transform bodyMarker = Electrocute(hit.transform);
		ElectricConductor conductorComponent;
		
		//This checks if it's a knight or not.
		
		if(bodyMarker) conductorComponent = (ElectricConductor)bodyMarker.GetComponentInChildren(typeof(ElectricConductor));
		else conductorComponent = (ElectricConductor)hit.gameObject.GetComponentInChildren(typeof(ElectricConductor));
		
		// The ConnectedToObject check stops repeated collisions with the same object from adding
		// duplicate links.
		if(conductorComponent && !ConnectedToObject(conductorComponent.gameObject)) 
		{
			AddToArray(conductorComponent.gameObject);
			conductorComponent.AddToArray(gameObject);
			
			// The message calls CheckForSource, so every new link also runs a full network search.
			print("Adding new conductor, power = "+conductorComponent.CheckForSource()+" and number of links is "+conductorComponent.connectedConductors.Count);
		}
	}
	
	public virtual void OnCollisionExit(Collision hit) 
	{		
		ElectricConductor conductorComponent = (ElectricConductor)hit.gameObject.GetComponentInChildren(typeof(ElectricConductor));
		if(conductorComponent && ConnectedToObject(conductorComponent.gameObject))
		{
			RemoveFromArray(conductorComponent.gameObject);
			conductorComponent.RemoveFromArray(gameObject);
		}
	}
	
	public virtual bool ConnectedToObject(GameObject obj)
	{
		for(int i = 0; i < connectedConductors.Count; i++)
		{
			if(connectedConductors[i]==obj) return true;
		}
		return false;
	}

	public virtual void AddToArray(GameObject hit)
	{
		connectedConductors.Add(hit);
	}
	
	public virtual void RemoveFromArray (GameObject hit)
	{
		connectedConductors.Remove(hit);
	}
	
	/// <summary>
	/// Returns true when this object or one of its children has an enabled ElectricalController.
	/// Otherwise it searches depth-first through the unvisited linked conductors.
	/// </summary>
	public virtual bool CheckForSource()
	{			
		ElectricalController ec = (ElectricalController)GetComponentInChildren(typeof(ElectricalController));
		
		if(ec && ec.enabled) 
		{
			print("Visited source!");
			return true;
		}
		else
		{
			print("Visiting node with "+connectedConductors.Count+" links");
			visitedInSearch =true;
			foreach(GameObject connectedObject in connectedConductors)
			{
				ElectricConductor connectedConductor = (ElectricConductor)connectedObject.GetComponentInChildren(typeof(ElectricConductor));
				
				if(!connectedConductor && !ec) print("PROBLEM: Non-conductor added to electrical network!");
				
				else if (connectedConductor.visitedInSearch) continue;
			
				else if(connectedConductor.CheckForSource()) 
				{
					// Cleared before returning true so that later searches can pass through this
					// node again.
					visitedInSearch = false;
					return true;
				}
			}
			visitedInSearch = false;
			return false;
		}
	}
	
	/// <summary>
	/// Returns null for anything that is not a knight, or for a knight without KnightDeaths. The
	/// body is made kinematic and its conductor is enabled so that it joins the network.
	/// </summary>
	public virtual Transform Electrocute(Transform hit)
	{
		if(Util.IsKnight(hit)) 
		{
			KnightDeaths script = (KnightDeaths)hit.GetComponent(typeof(KnightDeaths));
			
			if(script) 
			{
				Transform bodyMarker = script.OnDeathLeaveBody();
				bodyMarker.rigidbody.isKinematic=true;      
				
				((ElectricConductor)bodyMarker.GetComponentInChildren(typeof(ElectricConductor))).enabled=true;
		        return bodyMarker;
			}
		}
		return null;
	}
}
