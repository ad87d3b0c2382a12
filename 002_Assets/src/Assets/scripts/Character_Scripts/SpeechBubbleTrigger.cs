/*
 * Starts the linked NPC's speech-bubble coroutine with the chosen material whenever something
 * enters this trigger.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Scripts/Character Scripts/Speech Bubble Trigger")]
public class SpeechBubbleTrigger : MonoBehaviour
{

	public GameObject npc;
	private NPCController npcScript;
	public Material bubbleImage;
	
	virtual public void Awake() 
	{
		// npc must carry an NPCController, and the reference is cached once here.
		npcScript = (NPCController)npc.GetComponent(typeof(NPCController));
	}

	virtual public void OnTriggerEnter()
	{
		StartCoroutine_Auto(npcScript.ShowSpeechBubble(bubbleImage));
	}
}
