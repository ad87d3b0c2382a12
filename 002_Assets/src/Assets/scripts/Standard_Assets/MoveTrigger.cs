/*
 * Each time something enters this trigger, sends the linked NPC to one randomly chosen location.
 * The NPCController is looked up once, in Awake.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Scripts/Character Scripts/Move Trigger")]
public class MoveTrigger : MonoBehaviour
{
	public GameObject npc;
	private NPCController npcScript;

	public GameObject[] locations;
	
	public virtual void Awake(){
		npcScript = npc.GetComponent<NPCController>();
	}
	public virtual void OnTriggerEnter(){
		GameObject location = locations[Random.Range(0,locations.Length)];
		npcScript.MoveTo(location);
	}
	
	public virtual void Main()
	{
	}
	
}
