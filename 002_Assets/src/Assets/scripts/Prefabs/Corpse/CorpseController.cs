using UnityEngine;

[System.Serializable]
[AddComponentMenu("Scripts/Character Scripts/Corpse Controller")]
public class CorpseController : Controller
{
	// INSPECTOR vars
	public Rigidbody[] freezableBodies;
	public Transform impaleEffect;
	public float impaleDesiredHeight = 1.5f;
	public float impaleSpeed = 0.3f;
	public int timeToSleep = 15;
	
	// FLAGS
	[System.NonSerialized] public bool isFlammable = true;
	
	// PRIVATE vars
	private Transform grabPoint;
	private bool beingBurned;
	private bool attached = false;
	private Rigidbody attachedTo;
	
	private Vector3 attachedToLastPosition = new Vector3(0, 0, 0);
	private Vector3 attachedToRelativePosition = new Vector3(0, 0, 0);
	/// <summary>
	/// Indexed by position in freezableBodies, and reallocated on every AttachBody so its length
	/// always matches.
	/// </summary>
	private float[] attachedToImpaleZVelocity;	// one per freezable body
	private float impaleTime = 0;
	
	// private cache
	private Rigidbody rb;
	private Collider bodyCollider;
	private RigidbodyConstraints standardConstraints;
	private Transform t;
	
	private float timeAwake;

	[System.NonSerialized] public Component[] rigidBodies;

	public virtual void Awake ()
	{
		rb = rigidbody;
		t = transform;

		grabPoint = t.Find("ClingPoint");

		Transform BodyCollider = t.Find ("BodyCollider");
		
		if(BodyCollider){
			bodyCollider = BodyCollider.collider;
		}

		rigidBodies = GetComponentsInChildren (typeof(Rigidbody));
	
		standardConstraints = rb.constraints;
	}
	
	public virtual void FixedUpdate ()
	{
		#region TimeToSleep
		// Limbs are forced asleep after timeToSleep seconds awake (15 by default). If the body
		// falls asleep first, a part-run timer also puts the limbs to sleep and resets.
		if (!rb.IsSleeping ()) {
			timeAwake += Time.fixedDeltaTime;
			if (timeAwake >= timeToSleep)
				SendLimbsToSleep ();
		} else if (timeAwake < timeToSleep && timeAwake != 0) {
			// If the body is asleep but the timer has not been reset then reset the timer
			SendLimbsToSleep ();
		}
		#endregion

		// follow the body I am attached to
		if (attachedTo && !rigidbody.isKinematic) {
			// Follows the attached body by matching its displacement per step. In FixedUpdate,
			// Time.deltaTime is the fixed step, so a move of 0.1 units over a 0.02 s step gives a
			// velocity of 5 units/s.
			rigidbody.velocity = (attachedTo.position - attachedToLastPosition) / Time.deltaTime;
			attachedToLastPosition = attachedTo.position;
		}
		
		// move my limbs into the impale position relative to the body I am attached to
		if (attachedTo && impaleTime < impaleSpeed * 2) {
			// prime the rigidbodies
			foreach (Rigidbody body in freezableBodies) {
				// The hinges are cut loose while the limb is repositioned and reconnected to
				// attachedTo afterwards, so the move is not held back by the joint.
				Component[] joints = body.GetComponents(typeof(HingeJoint));
				for (int i = 0; i < joints.Length; i++)
					((HingeJoint)joints [i]).connectedBody = null;
				
				Vector3 pos = attachedTo.transform.InverseTransformPoint (body.transform.position);
				Vector3 desired = attachedToRelativePosition;
				desired.z = impaleDesiredHeight;
				
				// apply impale position
				pos.x = desired.x;
				pos.y = desired.y;
				// Only height is eased in. X and Y snap to the offset captured at attach time.
				// IndexOf picks this limb's velocity slot, and a limb listed twice shares the
				// first slot.
				pos.z = Mathf.SmoothDamp (pos.z, desired.z, ref attachedToImpaleZVelocity [System.Array.IndexOf (freezableBodies, body)], impaleSpeed);
				body.transform.position = attachedTo.transform.TransformPoint (pos);
				
				// reset the rigidbodies
				for (int i = 0; i < joints.Length; i++)
					((HingeJoint)joints [i]).connectedBody = attachedTo;
			}
			
			impaleTime += Time.deltaTime;
		}
	}
	
	public virtual void SendLimbsToSleep ()
	{
		// reset the times to sleep
		timeAwake = 0;
		
		// make the limbs rigidbodies fall asleep
		foreach (Rigidbody rb in freezableBodies) {
			rb.Sleep (); 
		}
	}
	
	public virtual void OnCollisionStay (Collision hit)
	{
		var other = hit.transform;

		// Foot colliders sit on a child, so the parent is used for the knight check.
		if (hit.collider.name == "Bip001 L Foot" || hit.collider.name == "Bip001 R Foot") {
			var parent = Util.GetParent(other.gameObject);
			if(parent != null)
				other = parent.transform;
		}

		// if we are being collided by a moving Knight, push down
		if (Util.IsKnight(other))
		{
			KnightController knight = (KnightController) other.gameObject.GetComponent(typeof(KnightController));

			if(knight.IsMoving()){
				// keep this thing stuck on the ground while the Knight is moving around
				rb.AddForce(Vector3.down * 1000);
			}
		}
	}
	
	public virtual void FreezeBody()
	{
		foreach (Rigidbody bodyPart in rigidBodies)
			bodyPart.isKinematic = true;
	}

	public virtual void Freeze()
	{
		foreach (Rigidbody bodyPart in rigidBodies) {
			// Velocities are cleared before the bodies turn kinematic.
			bodyPart.velocity = Vector3.zero;
			bodyPart.angularVelocity = Vector3.zero;
		}

		FreezeBody ();
	}

	public virtual void AttachBody(Transform obj){
		AttachBody (obj, true);
	}
	
	public virtual void AttachBody (Transform obj, bool showEffect)
	{
		// Only one attachment at a time. Further calls are ignored until Detach clears attachedTo.
		if (attachedTo)
			return;
		
		attachedTo = obj.rigidbody;
		attachedToLastPosition = attachedTo.position;
		// Stored in the spike's local space so the limbs can be placed relative to it as it moves.
		attachedToRelativePosition = obj.InverseTransformPoint (t.position);
		attachedToImpaleZVelocity = new float[freezableBodies.Length];
		impaleTime = 0;

		HingeJoint joint = null;
		
		foreach (Rigidbody rb in freezableBodies) {
			// hinge joint to attach me to the tree in X
			joint = (HingeJoint)rb.gameObject.AddComponent (typeof(HingeJoint));
			JointLimits limits = joint.limits;
			// A 0 to 0.001 range leaves the hinge almost no rotation about its axis.
			limits.min = 0;
			limits.max = 0.001f;
			joint.limits = limits;
			joint.axis = new Vector3 (0, 0, 1);
			joint.connectedBody = obj.rigidbody;

			// hinge joint to attach me to the tree in Y
			joint = (HingeJoint)rb.gameObject.AddComponent (typeof(HingeJoint));
			limits = joint.limits;
			limits.min = 0;
			limits.max = 0.001f;
			joint.limits = limits;
			joint.axis = new Vector3 (0, 1, 0);
			joint.connectedBody = obj.rigidbody;
		}
		
		if (impaleEffect)
			if (showEffect)
				Instantiate (impaleEffect, obj.position, Quaternion.identity);
		
		if (showEffect)
			t.audio.PlayOneShot (SoundUtilities.GetTrap ("Impale"));
		
		RetractableSpike spike = (RetractableSpike)obj.GetComponent (typeof(RetractableSpike));
		if (spike)
			spike.RegisterAttachedObject(t);
	}
	
	public virtual void Detach ()
	{
		attachedTo = null;
		
		foreach (Rigidbody rb in freezableBodies) {
			Component[] joints = rb.GetComponents(typeof(HingeJoint));
			for (int i = 0; i < joints.Length; i++)
				Destroy (joints [i]);
		}
	}
	
	public virtual void KillWithEffect (GameObject effect)
	{
		GameObject death = (GameObject)Instantiate (effect, t.position, t.rotation);
		t.parent = death.transform;
	}
	
	public virtual void DisableGrabPoint ()
	{
		grabPoint.gameObject.SetActive (false);
	}

	public virtual void RemoveBody ()
	{
		Destroy (gameObject);
	}

	public virtual Rigidbody GetAttachedTo ()
	{
		return attachedTo;
	}
}
