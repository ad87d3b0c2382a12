/*
 * Feeds the knight's movement state from its KnightController into an Animator and spawns foot
 * particle effects. Each frame, Update writes grounded, clinging, push-direction and
 * horizontal-speed parameters, then ManageStateChanges spawns kick-off or skid particles when the
 * base layer enters those states. DidJump, DidLand, OnGrab and OnRelease spawn particles or pulse
 * one-frame animator flags through TriggerEvent.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
[AddComponentMenu("Scripts/Character Scripts/Knight Base Animation")]
public class KnightAnimation : MonoBehaviour
{
	public Transform leftFoot;
	public Transform rightFoot;
	public Transform kickoffParticle;
	public Transform skidParticle;
	public Transform footstepParticle;
	public Transform jumpParticle;
	public Transform landingParticle;

	private bool jumping = false;
	private float lastJump;
	private bool lastMoving;
	private Vector3 lastDirection;
	private bool clinging = false;

	private KnightController controller;
	private Animator animator;
	private int lastAnimationStateNameHash;

	public KnightAnimation()
	{
		lastDirection = new Vector3 (0, 0, 0);
	}

	public void Start()
	{
		// Start caches the controller, which Update and the hooks use without a null check.
		controller = (KnightController)GetComponent(typeof(KnightController));
		animator = (Animator)GetComponent(typeof(Animator));

		lastMoving = false;
		lastDirection = controller.GetDirection();
	}

	public void Update()
	{
		#region Animator
		if (animator)
		{
			var velocity = controller.GetVelocity ();
			var direction = controller.GetDirection ();
			var input = controller.GetInputDirection ();

			if(clinging && controller.GetGrabStyle() == KnightController.GrabStyle.Cling){
				var delta = controller.GetGrabTarget().transform.position.x - transform.position.x;
				direction.x = delta;
			}

			animator.SetBool("Grounded", controller.IsGrounded ());
			animator.SetBool("Clinging", controller.IsGrabbing ());
			// Mathf.Sign returns 1 for zero, so a facing of 0 counts as positive; with direction.x
			// = 2 and input.x = -1 the signs differ, so PushBackward is set instead.
			animator.SetBool("PushForward", (input.x != 0 && Mathf.Sign(direction.x) == Mathf.Sign(input.x)));
			animator.SetBool("PushBackward", (input.x != 0 && !(Mathf.Sign(direction.x) == Mathf.Sign(input.x))));
			// The sign is dropped, so Speed is the same whether the knight moves left or right.
			animator.SetFloat("Speed", Mathf.Abs (velocity.x));

			ManageStateChanges ();
		}
		#endregion
	}

	private void ManageStateChanges(){
		var state = animator.GetCurrentAnimatorStateInfo(0);
		var direction = controller.GetDirection ();
		Transform particle = null;

		// Comparing against the stored hash means particles spawn once, on the frame a state is
		// entered, not every frame it stays active.
		if(state.nameHash != lastAnimationStateNameHash){
			lastAnimationStateNameHash = state.nameHash;
			
			if (state.IsName ("Base Layer.KnightKickStart")) {
				particle = (Transform)Instantiate(kickoffParticle, rightFoot.transform.position,
				                                  kickoffParticle.transform.rotation*Quaternion.LookRotation(-direction));
				// The kick-off particle is parented to the knight so it moves with it; the skid
				// particles stay where they were spawned.
				particle.transform.parent = transform;
			}

			if(state.IsName ("Base Layer.KnightSkidStart")){
				particle = (Transform)Instantiate(skidParticle, leftFoot.transform.position,
				                                  skidParticle.transform.rotation*Quaternion.LookRotation(direction));
				particle = (Transform)Instantiate(skidParticle, rightFoot.transform.position,
				                                  skidParticle.transform.rotation*Quaternion.LookRotation(direction));
			}
		}
	}

	public void DidJump(){
		lastJump = Time.time;
		Instantiate(jumpParticle, rightFoot.transform.position, jumpParticle.rotation);
		StartCoroutine(TriggerEvent ("EventJumping"));
	}
	
	public void DidLand(){
		Instantiate(landingParticle, rightFoot.transform.position, landingParticle.rotation);
	}
	
	public void OnGrab(){
		if(controller.GetGrabStyle() == KnightController.GrabStyle.Cling)
			StartCoroutine(TriggerEvent("EventClinging"));
		
		if(controller.GetGrabStyle() == KnightController.GrabStyle.Swing)
			StartCoroutine(TriggerEvent("EventHanging"));
	}
	
	public void OnRelease(){
		StartCoroutine(TriggerEvent ("EventRelease"));
	}
	
	private IEnumerator TriggerEvent(string eventName){
		// Sets the flag, waits one frame, then clears it; with no Animator the coroutine ends at
		// once.
		if(animator){
			animator.SetBool (eventName, true);
			yield return null;
			animator.SetBool (eventName, false);
		}
	}
}
