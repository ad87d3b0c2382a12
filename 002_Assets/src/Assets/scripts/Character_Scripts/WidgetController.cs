using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class WidgetController : MonoBehaviour
{
	public GameObject chompEffect;
	public float timeToChompEffect = 1.0f;
	public Vector3 chompEffectPlayerOffset;
	public GameObject burpEffect;
	public float burpDelay = 0.3F;
	public Transform burpEmitter;
	public GameObject sleepEffect;
	public float sleepDelay = 1.0F;
	public Transform sleepEmitter;
	public GameObject popupEffect;
	public Transform popupEmitter;
	
	private List<Transform> nearObjects = new List<Transform>();
	private Transform targetObject;
	float chompTime = 0;
	bool captured = false;
	bool chomped = false;
	Transform chompTarget;
	bool burped = false;
	bool sleepParticleStarted = false;
	
	Animator animator;
	
	// Use this for initialization
	void Start ()
	{
		animator = (Animator)GetComponent (typeof(Animator));
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Check if there are enemies in view
		animator.SetBool ("KnightInView", (targetObject != null));
		
		// Knight visible, calculate direction
		if (targetObject) {
			Vector3 playerDirection = targetObject.position - transform.position;
			animator.SetFloat ("KnightAngle", playerDirection.normalized.x * 0.5f + 0.5f);
		}
		
		// Captured a knight, play the chomp effect once the delay has passed
		if (captured && !chomped) {
			if (chompTime + timeToChompEffect <= Time.time) {
				// Handle controller and widget references to other components if it's a knight
				KnightDeaths deaths = (KnightDeaths)chompTarget.gameObject.GetComponent (typeof(KnightDeaths));
				if (deaths) {
					Instantiate (chompEffect, chompTarget.position + chompEffectPlayerOffset, Quaternion.identity);
					deaths.EatenByWidget ();
					StartCoroutine (deaths.OnDeath ());
				} else if (Util.IsCorpse (chompTarget)) {
					Instantiate (chompEffect, chompTarget.position, Quaternion.identity);
					Destroy (chompTarget.gameObject);
				}
				
				// Popup that appears
				Instantiate (popupEffect, popupEmitter.position, Quaternion.identity);
				
				// Play chomp sound
				audio.Play ();
				
				// Make sure this doesn't happen again
				chomped = true;
			}
		}
		
		// Burp necklace effect delay
		if (captured && !burped) {
			if (chompTime + burpDelay <= Time.time) {
				// Burp effect
				Instantiate (burpEffect, burpEmitter.position, burpEmitter.rotation);
				
				// Make sure this doesn't happen again
				burped = true;
			}
		}
		
		// Sleep necklace effect delay
		if (captured && !sleepParticleStarted) {
			if (chompTime + sleepDelay <= Time.time) {
				// Sleep effect
				Instantiate (sleepEffect, sleepEmitter.position, sleepEmitter.rotation);
				
				// Make sure this doesn't happen again
				sleepParticleStarted = true;
			}
		}
	}
	
	// Check nearby enemies
	void OnTriggerEnter (Collider hit)
	{
		// Knights that get close will be knights you can see
		if (Util.IsKnightOrCorpse (hit.transform)) {
			nearObjects.Add (hit.transform);
			
			if (Util.IsKnight (hit.transform) || !targetObject) {
				targetObject = hit.transform;
			}
		}
	}
	
	// Remove knight from vision
	void OnTriggerExit (Collider hit)
	{
		// Knights that get close will be knights you can see
		if (Util.IsKnightOrCorpse (hit.transform)) {
			nearObjects.Remove (hit.transform);
			
			// Check if it's the current target object we're removing
			if (targetObject == hit.transform) {
				if (nearObjects.Count == 0) {
					// All targets removed
					targetObject = null;
				} else {
					// Choose another nearby object as the new target
					targetObject = nearObjects [0];
				}
			}
		}
	}
	
	// Capture the knight
	void OnCollisionEnter (Collision hit)
	{
		if (captured) {
			// Already captured
			return;
		}
		
		if (Util.IsKnightOrCorpse (hit.gameObject.transform)) {
			// Widget collided with a knight, disable movement
			MainController.CaptureWidget ();
			
			// Start eat animations
			animator.SetBool ("KnightContact", true);
			captured = true;
			chompTime = Time.time;
			chompTarget = hit.gameObject.transform;
		}
	}
}
