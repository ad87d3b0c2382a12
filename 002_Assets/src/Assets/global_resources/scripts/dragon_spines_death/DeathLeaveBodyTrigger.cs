using UnityEngine;

/// <summary>
/// Death Body Script.
/// 
/// When something enters this trigger, it either attaches its body to this trigger
/// ("AttachBody") or makes it die leaving a body behind ("OnDeathLeaveBody").
/// </summary>
[AddComponentMenu("Scripts/Traps/Death Leave Body Trigger")]
[System.Serializable]
public class DeathLeaveBodyTrigger : MonoBehaviour
{	
    public bool freezeBody = false;
    public virtual void OnTriggerEnter(Collider hit) 
	{	
        if(freezeBody) hit.gameObject.SendMessage("AttachBody", transform, SendMessageOptions.DontRequireReceiver);
        else hit.gameObject.SendMessage("OnDeathLeaveBody", SendMessageOptions.DontRequireReceiver);        
	}	
	
	/// <summary>
	/// Draws the visual aid to help level design.
	/// </summary>
	public virtual void OnDrawGizmos()
	{
		Gizmos.DrawIcon(transform.position, "Skull And Crossbones Icon.tif");
	}
}
