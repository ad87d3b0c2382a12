using UnityEngine;
using System.Collections;

[System.Serializable]
[AddComponentMenu("Scripts/Character Scripts/NPC Controller")]
[RequireComponent (typeof (CapsuleCollider))]
[RequireComponent (typeof (KnightDeaths))]
public class NPCController : HumanoidController {

	[System.NonSerialized]
	public bool dying = false; // Handles not dying 3 times
	
	/* GLOBAL VARIABLES */

	// Determine what body type the knight has dependent on gender
	public bool isMale = true;
	
	// Handle flammables
	[System.NonSerialized]
	public bool isFlammable = true;
	
	public virtual void Start () {
		knightParts.SetIsMale(isMale);
	}
	
	// Move the knight to a specified position in a straight line
	public virtual void MoveTo (GameObject location) {

		// Duration is distance divided by runSpeed. Example: 6 units at runSpeed 3 take 2 s.
		StartCoroutine(MoveTo (location, Vector3.Distance(location.transform.position, knightTransform.position) / movement.runSpeed));
		
	}
	
	public virtual IEnumerator MoveTo (GameObject location, float timeToMove) {
		
		// Save for interpolation
		float start = Time.time;

		// If already moving, wait until next frame and stop movement
		if(movement.isMoving) {
			movement.isMoving = false;

			yield return typeof(WaitForEndOfFrame);
		}

		Vector3 finalLocation	= location.transform.position;
		Vector3 startLocation	= knightTransform.position;

		float distance = Vector3.Distance(finalLocation, startLocation);

		movement.isMoving = true;
		
		// Move our knight
		while(knightTransform.position != finalLocation) { // Check if has reached target
			if(!movement.isMoving) { // See if movement has been stopped (we're being forced through a script etc.)
				yield break; // Don't do anything else after this function has been asked to stop
			}

			// Lerp to position
			float weight = (Time.time - start) / Mathf.Clamp(timeToMove, 0, distance / movement.runSpeed);
			weight = Mathf.Clamp01(weight);
			
			knightTransform.position = Vector3.Lerp(startLocation, finalLocation, weight);

			yield return typeof(WaitForEndOfFrame);
		}

		movement.isMoving = false;
		
	}
	
	public virtual void LookTo (GameObject obj) {
	
		Vector3 direction	= obj.transform.position - knightTransform.position;
		
		// Uses the full 3D offset, so a target higher or lower than the NPC tilts it.
		Quaternion rotation	= Quaternion.LookRotation(direction);
		transform.rotation	= rotation;
		
	}
	
	public virtual bool IsMoving() {return movement.isMoving;}
	
	public virtual void Main() {}
}
