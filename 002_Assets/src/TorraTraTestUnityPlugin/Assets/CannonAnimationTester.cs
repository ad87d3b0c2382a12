/*
 * Copies the inspector fields into the Animator's Pitch, EventActivated and EventFired parameters
 * every frame, so editing them during play drives the cannon animation.
 */
using UnityEngine;

[System.Serializable]
public class CannonAnimationTester : MonoBehaviour
{
	
	[Range(0f,1f)]
	public float pitch = 0;
	
	[Event]
	public bool eventActivated;
	
	[Event]
	public bool eventFired;
	private Animator animator;

	virtual public void Start()
	{
		animator = (Animator) this.GetComponent(typeof(Animator));
	}

	virtual public void Update()
	{
		animator.SetFloat("Pitch", pitch);
		animator.SetBool("EventActivated", eventActivated);
		animator.SetBool("EventFired", eventFired);
	}
}
