using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Projectile that flies at a fixed velocity once fired, ricochets at most once, and on its first
/// hit triggers the knight's death and schedules its own removal.
/// </summary>
[System.Serializable]
public class Cannonball : Controller
{
	public GameObject bodyPrefab;
	public GameObject particlePrefab;
	
	private Transform t;
	private Rigidbody rb;
	
	// Set by the launcher
	private Vector3 direction = Vector3.up;
	private float disintegrationTime = 0.1f;
	private float ricochetSpeedReduction = 0.4F;
	private float speed = 50;
	private bool fired = false;
	private KnightDeaths knightDeaths;
	
	// Control which effects are enabled on the cannonball
	private bool ricochet = true;
	
	bool hasHit = false;
	
	// Initialisation that can't be done in a constructor
	// since it's run at inspector initialisation
	void Start ()
	{
		// Component references
		t = transform;
		rb = rigidbody;
		
		// Run disintegration coroutine until removed
		StartCoroutine (DisintegrateCannonball (200));
		
		// Reassign to not hit the player
		t.gameObject.layer = LayerMask.NameToLayer ("Player");
		
		// Instantiate to orient it with the hitbox
		GameObject body = (GameObject)Instantiate (bodyPrefab, t.position, t.rotation);
		body.transform.parent = t;
		
		// Connect it to the physics hitbox
		FixedJoint joint = (FixedJoint)GetComponent (typeof(FixedJoint));
		// Needs a FixedJoint on this object; GetComponent returns null otherwise and this line
		// throws.
		joint.connectedBody = body.rigidbody;
		
		// Instantiate the particles and let them stay attached
		GameObject particle = (GameObject)Instantiate (particlePrefab, t.position, t.rotation);
		particle.transform.parent = body.transform;
	}

	void FixedUpdate ()
	{
		// Velocity is overwritten every physics step, so gravity and impacts never bend the path;
		// only direction and speed change it.
		if (!fired || !knightDeaths || rb.isKinematic) {
			// Cannonball hasn't been fired yet or it's already destroyed
			return;
		} else {
			// Keep moving the cannonball as best we can, since this is a post-fire action the drunken physics doesn't affect it
			rb.velocity = direction * speed;
		}
	}

	void OnCollisionEnter (Collision hit)
	{
		if (((BreakableWall)hit.transform.GetComponent (typeof(BreakableWall))) != null) {
			Destroy (hit.collider);
			ricochet = false;
			// direction is not renormalized here, so halving it halves the flight speed.
			direction /= 2;
		}
		
		if (ricochet) {
			Ricochet (hit);
		}
		
		// SetKnightDeaths must be called before any collision. The death runs only on the first
		// hit, and the shorter timer removes the ball long before the 200-second one from Start.
		if (!hasHit) {
			StartCoroutine (knightDeaths.OnDeath ());
			knightDeaths.PlayDeathSound ();
			StartCoroutine (DisintegrateCannonball (disintegrationTime));
		}
		hasHit = true;
	}
	
	public virtual void Ricochet (Collision hit)
	{
		direction = Vector3.Reflect (direction, hit.contacts [0].normal);
		// Flattening z keeps the ball in the play plane, and normalizing afterwards lets speed
		// alone set the magnitude. With speed 50 and reduction 0.4 the ball continues at 20.
		direction.z = 0;
		direction.Normalize ();
		speed *= ricochetSpeedReduction;
		
		// Ricochet works once
		ricochet = false;
	}
	
	public virtual IEnumerator DisintegrateCannonball (float destroyTime)
	{
		yield return new WaitForSeconds (destroyTime);
		
		// Detach children before destroying the cannonball
		UnparentChildren ();
		Destroy (t.gameObject);
	}

	public virtual void UnparentChildren()
	{
		// Detach stuck children without deleting them through this
		foreach (Transform child in t.Cast<Transform> ().ToList ()) {
			child.parent = null;
			
			// Stop at the first child without a rigidbody
			if (!child.rigidbody) {
				return;
			}
		}
	}
	
	// Setters from the launcher
	public virtual void SetDirection (Vector3 dir)
	{
		direction = dir;
	}

	public virtual void SetSpeed (float s)
	{
		speed = s;
	}
	
	public virtual void SetFired (bool f)
	{
		fired = f;
	}
	
	public virtual void SetKnightDeaths (KnightDeaths kd)
	{
		knightDeaths = kd;
	}
	
	// Destroy the cannonball
	public virtual void KillWithEffect (GameObject effect)
	{
		// Destroy with an effect on the position
		GameObject newEffect = (GameObject)Instantiate (effect, t.position, Quaternion.identity);
		
		// Attach children to effect
		foreach (Transform child in t.Cast<Transform> ().ToList ()) {
			child.parent = newEffect.transform;
		}
	}
	
	// Attach a found corpse body to disintegrate
	public virtual void AttachBody (Transform obj)
	{
		// Find the first corpse controller
		CorpseController corpseController = null;
		// Only direct children are searched; without a CorpseController, obj is ignored.
		foreach (Transform child in t) {
			corpseController = (CorpseController)child.GetComponent (typeof(CorpseController));
			if (corpseController) {
				break;
			}
		}
		
		// Attach through corpse controller if it's a corpse
		if (corpseController) {
			corpseController.AttachBody (obj);
		}
	}
}
