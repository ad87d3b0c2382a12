using UnityEngine;

/// <summary>
/// Dragon Spines Class.
/// 
/// A knight entering the spines dies and leaves a body behind, which is pinned to the spines.
/// The spines then send "WeightedDown" upwards.
/// </summary>
[RequireComponent(typeof(Collider))]
[System.Serializable]
public class DragonSpines : MonoBehaviour
{
    public virtual void Awake() 
	{
		collider.isTrigger = true;
    }
    
	public virtual void OnTriggerEnter(Collider hit)
    {
		if(Util.IsKnight(hit))
		{
			KnightDeaths dscript = (KnightDeaths)hit.GetComponent(typeof(KnightDeaths));
	
			if(!dscript || dscript.IsDying()) return;
			
			hit.SendMessage("HoldRespawn");
				
			Transform bodyMarker = dscript.OnDeathLeaveBody();
			
			bodyMarker.parent=transform;
			bodyMarker.rigidbody.useGravity=false;
			
			bodyMarker.rigidbody.isKinematic=true;
			
			SendMessageUpwards("WeightedDown"); 
		}
    }

}
