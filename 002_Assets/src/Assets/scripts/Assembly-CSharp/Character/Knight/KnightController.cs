using UnityEngine;
using System.Collections;

[System.Serializable]
[AddComponentMenu("Scripts/Character Scripts/Knight Controller")]
[RequireComponent(typeof (Rigidbody))]
[RequireComponent(typeof (CapsuleCollider))]
[RequireComponent(typeof (KnightDeaths))]
public class KnightController : HumanoidController {

	[System.Serializable]
	public enum GrabStyle { Cling, Swing, Balance }

	// Death Variables -- Moved from HumanoidController
	private bool isDead = false;
	
	public Transform spawnPoint;
	public Transform spawnEffect;
	
	public float maxClimableSlope = 0.5f;
	
	// The amount of time to wait after spawning to setup the camera, rigidbody position, etc
	[System.NonSerialized]
	static float spawnDelay = 0.0f;

	public LayerMask groundedCastMask;

	// The angle in degrees that defines the steepest amount a slope can have before the player will start sliding backwards instead of climbing
	public float ceilingAngle;

	private bool grounded = false;
	private bool ignoreGravity;
	private bool forwardIsClear;

	// Used when a stairstep or similar terrain feature is particularly steep, but needs to be climbed
	private bool stairClimbingActive;
	
	[System.NonSerialized]
	static float forwardClearanceHeight = 0.7f; // Height at which to cast the sphere for forward clearance, from the player's feet
	
	[System.NonSerialized]
	static float forwardClearanceDist = 0.15f; // Distance from knight to which the sphere is casted for forward clearance
	
	[System.NonSerialized]
	static float forwardClearanceRadius = 0.45f; // Radius of the sphere used for forward clearance
	
	[System.NonSerialized]
	static float upperForwardClearanceHeight = 1.8f; // Height at which to cast the sphere for upper forward clearance, from the player's feet
	
	[System.NonSerialized]
	static float upperForwardClearanceDist = 1.2f; // Distance from knight to which the sphere is casted for upper forward clearance
	
	[System.NonSerialized]
	static float upperForwardClearanceRadius = 0.45f; // Radius of the sphere used for upper forward clearance

	[System.NonSerialized]
	static float groundedInnerCastRadius = 0.5f; // Radius of the sphere cast for grounded

	[System.NonSerialized]
	static float groundedInnerCastDistance = 0.05f; // Additional distance to cast down for test whether we're grounded

	[System.NonSerialized]
	static float groundedCastOffset = 0.5f; // Height above our position to fire our grounding test

	[System.NonSerialized]
	static float stairClimbingForce = 100f; // Upwards acceleration applied while climbing steep steps

	[System.NonSerialized]
	static float nextJumpDelay = 0.1f; // Time to wait after landing or jumping before jumping or grabbing again

	private float lastJump = 0.0f;
	private float lastLanding = 0.0f;
	
	/* CONTEXT SPECIFIC MOVES */
	
	// Grabbing variables
	private Transform grabTarget;
	private Vector3 grabOffset;
	
	public Transform grabEffect; // Effect spawned when player grabs, ungrabs, or finishes a grappling hook
	public Vector3 defaultGrabOffset = new Vector3 (1.5F, -1.5f, 0.0f);
	
	// Sound variables
	private SoundUtilities sound;

	// one shot sound variables
	private string screamName = "falling_scream"; // The name of the sound file the knight will play while "falling"
	private bool stopScreaming = false;
	
	// Grabbing style variable, used when playing animation for grab.
	private GrabStyle grabStyle;
	
	// Detect if the knight is colliding with walls or other objects, preventing climbing or pushing
	CapsuleCollider capCollider;
	KnightDeaths deathFunctions;

	public float timeToStartScreaming = 10.0f;

	private Rigidbody parentPlatform;
	private Rigidbody previousParentPlatform;
	private Vector3 lastPlatformPosition;
	private Vector3 lastPosition;
	
	[SerializeField]
	PhysicMaterial physicsMaterial;
	
	// Flammable - Moved from HumanoidController
	private bool isFlammable = true;

    public override void Awake() {
		
		// Intializing parent script
		base.Awake();
		
		canControl = true;
		
		objRigidbody.freezeRotation = true;
		// Gravity is added in ApplyGravity, so it can be dropped while standing on a climbable
		// slope and lightened while a jump is held.
		objRigidbody.useGravity = false;
		objRigidbody.sleepVelocity = 0;

		movement.direction = knightTransform.TransformDirection(Vector3.forward);
		
		capCollider = knightTransform.GetComponent(typeof(CapsuleCollider)) as CapsuleCollider;
		deathFunctions = this.GetComponent(typeof(KnightDeaths)) as KnightDeaths;

		// Falls back to the start position so Spawn always has somewhere to move to.
		if(!spawnPoint) { // Set spawn point to initial position if no spawn point object is provided
			spawnPoint = new GameObject().transform;
			spawnPoint.position = this.transform.position;
			spawnPoint.name = "Temporary Spawn Point";
		}
		
	}

	public virtual void Start() {
		deathFunctions.DeathVarsSwitch(false);
		sound = SoundUtilities.GetInstance();
	}
	
	public virtual void OnLevelWasLoaded() {

		// A knight kept across a level load must be re-registered, or the old one would still
		// receive control.
		MainController.SetKnightFromPrevious(this); // Make sure the previous knight's not still being affected.
		
	}
	
	// Necessary for death behavior interchangability
	public virtual void CameraFocused() {
		// Respawn goes through the same gate as Spawn. With forceSpawn true, the wait for the Jump
		// key is skipped.
		if (!deathFunctions.GetRespawnAllowed()) {
			return;
		}
		
		MainController.LetterBoxOut();
		StartCoroutine(Spawn(true));
	}
	
	// Handles copying movement variables from knight to knight, this function is needed because we need
	// a special one for only copying public variables from old copies of this script
	// that have been swapped into this script, the copies had variables copied over instead of
	// the object itself, using the default copy method gets us oldscript.oldscript.variable instead of
	// oldscript.variable.
	public virtual BaseMovement CopyPublicVars(BaseMovement old) {
		
		// Copy data
		BaseMovement returnObj = new BaseMovement(); 
		// Only these six tuning values carry over. Runtime state such as hangTime, direction and
		// isMoving starts from a fresh BaseMovement.
		returnObj.runSpeed = old.runSpeed;
		returnObj.maxAcceleration = old.maxAcceleration;
		returnObj.inAirControlAcceleration = old.inAirControlAcceleration;
		returnObj.gravity = old.gravity;
		returnObj.jumpGravity = old.jumpGravity;
		returnObj.maxFallSpeed = old.maxFallSpeed;
		
		return returnObj;
		
	}
	
	public override void Spawn() {

		StartCoroutine(Spawn(false));

	}

	// The custom spawn function, call to have the knight move to the spawn point and register all the appropiate function
	// calls that allow the knight to move. This also handles all out of bounds issues when the bounds are activated due
	// to the knight being disabled.
	
	// forceSpawn - if this is true, spawn from the knight we're swapping from
	public virtual IEnumerator Spawn(bool forceSpawn) {

		deathFunctions.DeathVarsSwitch(false);
		
		KnightSwapping.ScrawlOutName(); // Scratch out name of current knight on death signs
		
		if (!deathFunctions.GetRespawnAllowed()) {
			yield break;
		}
		
		// Show the spawn key
		if (!forceSpawn) { // In case we're swapping from the previous knight, we don't want to run this
				
			MainController.DisplayRespawnMessage (true);
			
			// Reads cInput directly because Update returns early while canControl is false.
			while(!cInput.GetKeyDown("Jump")) // We want to be able to spawn even if we dont have movement controller
				yield return null;

		} // End ! forceSpawn
			
		
		SwapKnights(); // Swaps knights and copies necessary parts
		KnightSwapping.WriteName (knightParts); // Writes name on sign of new knight

		MainController.DisplayRespawnMessage (false);
		
		// Instatiate the effect first so that it can be in the old position
		if(spawnPoint)
			transform.position = spawnPoint.position;
		
		Transform spawnEffect = (Transform) Instantiate(this.spawnEffect, transform.position, Quaternion.identity);
		// Parenting to the spawn point lets that point remove the effect along with itself.
		spawnEffect.transform.parent = spawnPoint.transform; // This allows the old spawn point to kill the spawner there
		
		// Even with spawnDelay at 0, WaitForSeconds still yields until a later frame.
		yield return new WaitForSeconds(spawnDelay);
		
		// Keep the movement vars copied from the last knight
		movement = CopyPublicVars(movement);
		
		// Bring player back
		isDead = false;
		// Marking the knight as mid-jump and ungrounded makes the next ground contact go through
		// GroundedActions. That resets jumping and sends DidLand.
		jump.jumping = true;
		grounded = false;
		
		// Turn on foot step sounds.
		TurnOnFootSteps();
		
		// Reset camera attributes
		CameraScrolling cameraScript = (CameraScrolling)Camera.mainCamera.GetComponent(typeof(CameraScrolling));
		cameraScript.ResetBounds();
		cameraScript.ResetAttributes();
		
		if(spawnPoint) {
			// Move knight to the spawn point
			objRigidbody.MovePosition(spawnPoint.position);
			// MovePosition only takes effect on the next physics step, so the transform is set
			// directly as well for anything reading it this frame.
			transform.position = spawnPoint.position; // Do both
		}
		
		deathFunctions.DeathVarsSwitch(true);
		
		objRigidbody.velocity = new Vector3(0, 0, 0); // Velocity don't copy, necessary
		
		// DidJump also sets jump.lastButtonTime to -10. This drops the buffered Jump press that
		// triggered the respawn, so it does not also cause a jump.
		SendMessage("DidJump"); // Necessary to make sure animation calls work
		
	}

	public virtual void SetMovementVariables() {

		float horizontal	= cInput.GetAxis("Horizontal");
		float movementRaw	= cInput.GetAxisRaw("Horizontal");
		
		if(!canControl) {
			horizontal	= 0;
			movementRaw	= 0;
		}

		// This is used to make sure the animation stays in the grabbing animation if the user is pressing
		// in the direction of the grab
		movement.inputApplied = Mathf.Abs(movementRaw) > 0.1f;
		
		// Raw input under the threshold zeroes the smoothed axis, so the knight stops as soon as
		// the key is released instead of coasting on the axis falloff.
		if(!movement.inputApplied) {
			horizontal= 0;
		}
		
		movement.isMoving = Mathf.Abs(horizontal) > 0.1f;

		// 2D platformer movement
		movement.direction = new Vector3(horizontal, 0.0f, 0.0f);
		movement.inputDirection = new Vector3 (movementRaw, 0.0f, 0.0f);
	
	}

	public virtual float GetGroundedVelocityChange() {

		Vector3 desiredVelocity = movement.direction * movement.runSpeed;

		// Adjust horizontal velocity to whatever platform we're on
		if(parentPlatform)
			desiredVelocity += parentPlatform.velocity;

		float velocityChangeX = desiredVelocity.x - objRigidbody.velocity.x;

		// Caps the change to maxAcceleration * deltaTime and keeps the sign. Example:
		// maxAcceleration 20, deltaTime 0.02 and a wanted change of -2 give -2 * 20 * (0.02 / 2) =
		// -0.4.
		if(Mathf.Abs(velocityChangeX) > movement.maxAcceleration * Time.deltaTime) {
			velocityChangeX *= movement.maxAcceleration * (Time.deltaTime / Mathf.Abs(velocityChangeX));
		}
		
		return velocityChangeX;
	}

	public virtual void UpdateSmoothedMovementDirection() {

		// Don't start hangtime when we're about to control the player with a platform
		if(grounded && ignoreGravity) {
			movement.hangTime = 0.0f;
		} else {
			movement.hangTime += Time.deltaTime;
		}

		if(grounded) {

			float velocityChange = GetGroundedVelocityChange();

			if(forwardIsClear)
				objRigidbody.AddForce(velocityChange, 0.0f, 0.0f, ForceMode.VelocityChange);
			
			if(stairClimbingActive) {
				objRigidbody.AddForce(0, stairClimbingForce, 0, ForceMode.Acceleration);
			}
			
			// Landing cuts off only the scream, not other clips, and re-arms it for the next fall.
			if (audio.clip && audio.clip.name == screamName) // If screaming currently...
				audio.Stop();
			stopScreaming = false;
			
			
		} else {

			// stopScreaming limits the scream to once per fall.
			if(movement.hangTime > timeToStartScreaming && !audio.isPlaying && !isDead && !stopScreaming) { // Scream if have been falling too long and not playing a sound currently
				audio.clip = SoundUtilities.GetKnightVoice (screamName);
				audio.Play();
				stopScreaming = true;
			}
			
			if(forwardIsClear && movement.isMoving) {	// Handles ability to control knight in air, can make him turn in the direction you push while not
				// giving him any extra power to go past his intended horizontal speed, or without enough force to counter-act the amount of inertia
				// that he picked up jumping
				
				Vector3 airControlForce = new Vector3(Mathf.Sign(movement.direction.x), 0.0f, 0.0f) * movement.inAirControlAcceleration;
				
				// At or above runSpeed, air control may only push against the current motion,
				// never add to it. The early return is safe only because nothing follows this
				// block.
				if(Mathf.Abs(objRigidbody.velocity.x) >= movement.runSpeed) { // If we're already at running speed
					if(Mathf.Sign(objRigidbody.velocity.x) == Mathf.Sign(airControlForce.x)) {
						return;
					}
				}
				
				objRigidbody.AddForce(airControlForce, ForceMode.Acceleration);
				
			}
		}
	}

	public virtual void UpdateFacing () {
		Vector3 targetDirection = movement.direction;

		// 0.01 squared magnitude is a length of 0.1, the same dead zone used for isMoving.
		if(targetDirection.sqrMagnitude > 0.01) {
			// The small -z bias makes the half turn between +x and -x always swing through -z
			// instead of being an ambiguous 180-degree slerp.
			objRigidbody.rotation = Quaternion.Slerp(objRigidbody.rotation, Quaternion.LookRotation(
				targetDirection + new Vector3(0.0f, 0.0f, -0.01F)), Time.deltaTime * 15);
		}
	}
	
	
	
	public virtual void FixedUpdate() {

		// Snap knight's Z-position to back to 0
		Vector3 position = knightTransform.position;
		position.z = 0.0f;
		knightTransform.position = position;

		// Must run before CheckIfGrounded, which reads forwardIsClear. It uses the direction from
		// the previous step, because SetMovementVariables runs later.
		CheckForwardClearance();
		
		CheckIfGrounded();
		
		SetMovementVariables();
		
		// When we are walking the movement data it kind of
		// gets overridden by this function
		UpdateSmoothedMovementDirection();
		
		// This is where the player bounces around mid air and slides realistically
		// when jumping down he seems to fly down, possibly if there's something under him
		// he's jumping off of.
		ApplyGravity();
		
		if(grounded) {
			GroundedActions();
		}

		// Context-specific  moves
		if(grabTarget)
			ApplyGrabbing ();
		else
			UpdateFacing();

		ApplyJumping();

		if(parentPlatform) {
			// Carries the knight by the platform's displacement since the last step.
			// parentPlatform is cleared below and re-found by CheckIfGrounded on each step the
			// knight stays on it.
			Vector3 platformForce = (parentPlatform.position - lastPlatformPosition);
			objRigidbody.MovePosition(objRigidbody.position + platformForce);
			lastPlatformPosition = parentPlatform.position;
		}
		lastPosition = objRigidbody.position;
		previousParentPlatform = parentPlatform; // Track to clear the force on exit
		parentPlatform = null;
	}

	public virtual void CheckForwardClearance() {
		
		RaycastHit hit = new RaycastHit();

		forwardIsClear = true;

		// Mathf.Sign returns 1 for 0, so with no input this cast checks to the right.
		if(Physics.SphereCast(transform.position + new Vector3(0.0f, forwardClearanceHeight, 0.0f),
			forwardClearanceRadius, new Vector3(Mathf.Sign(movement.direction.x), 0, 0), out hit, forwardClearanceDist, groundedCastMask)) {
			IceCubeController iceCube = hit.collider.gameObject.GetComponent(typeof(IceCubeController)) as IceCubeController; // See if is ice cube
			// An ice cube that can move does not block, so walking into it pushes it.
			if(iceCube == null || !iceCube.CanMove())
				forwardIsClear = false;
		}
		
		bool upperForwardIsClear = true;
		
		if(Physics.SphereCast(transform.position + new Vector3(0.0f, upperForwardClearanceHeight, 0.0f),
			upperForwardClearanceRadius, new Vector3(Mathf.Sign(movement.direction.x), 0, 0), out hit, upperForwardClearanceDist, groundedCastMask)) {
			upperForwardIsClear = false;
		}
		
		// Whether we're going to activate the steep handling climbing mode, we don't need regular clearace and there's nothing above us
		stairClimbingActive = false;
		// Low obstacle with clear space above is treated as a step. Movement stays allowed and an
		// upward acceleration is added in UpdateSmoothedMovementDirection.
		if(!forwardIsClear && upperForwardIsClear) {
			forwardIsClear = true;
			stairClimbingActive = true;
		}
		
	}
	
	public virtual void CheckIfGrounded() {
		grounded = false;
		ignoreGravity = false;

		RaycastHit hit = new RaycastHit();

		// Don't check if we're grounded after we're first jumping for a set amount, we'll hit the ground too soon
		// Perhaps we should just have the feet high up and not worry about it
		if(Time.time >= lastJump + jump.timeout) {

			// With the defaults, the cast starts at 1.0 above the feet with radius 0.5 and travels
			// 0.55. The sphere's bottom goes from 0.5 above the feet to 0.05 below. The rays run
			// only if the sphere misses, and hit holds the last cast tried.
			Vector3 cellingPosition = transform.position + new Vector3(0.0f, groundedInnerCastRadius + groundedCastOffset, 0.0f);

			float castDistance = groundedInnerCastDistance + groundedCastOffset;
			float castRadius = groundedInnerCastRadius;

			if(Physics.SphereCast(cellingPosition, castRadius, Vector3.down, out hit, castDistance, groundedCastMask) ||
				Physics.Raycast(cellingPosition + new Vector3(-castRadius, 0.0f, 0.0f), Vector3.down, out hit, castDistance, groundedCastMask) ||
				Physics.Raycast(cellingPosition + new Vector3(castRadius, 0.0f, 0.0f), Vector3.down, out hit, castDistance, groundedCastMask) ||
				Physics.Raycast(cellingPosition + new Vector3(0.0f, -castRadius, 0.0f), Vector3.down, out hit, castDistance, groundedCastMask)) {

				grounded = true;

				// While grounded
				if(hit.normal.y >= maxClimableSlope || forwardIsClear) {
					// The player will shoot forward on slopes (because he will step up then get ejected down the slope) -> This is why we need the check for grounded already being true	
					ignoreGravity = true;

					if(hit.rigidbody) {
						// Only a newly entered platform resets the reference position, so the
						// first carry step on it moves by zero instead of by its full offset.
						if(hit.rigidbody != previousParentPlatform)
							lastPlatformPosition = hit.rigidbody.position;
						parentPlatform = hit.rigidbody;
					}
				}
			}
		}
	}

	public virtual void OnDrawGizmos() {

		if(!capCollider)
			return;
		
		// Drawing spheres for testing
		Vector3 cellingPosition = transform.position + new Vector3(0.0f, groundedInnerCastRadius + groundedCastOffset, 0.0f);
		
		Vector3 groundedInnerCastEnd = cellingPosition + Vector3.down * (groundedInnerCastDistance + groundedCastOffset);
		
		float widthScale = groundedInnerCastRadius;

		Gizmos.color = Color.blue;
		if(grounded)
			Gizmos.color = Color.green;
		if(grounded && !ignoreGravity)
			Gizmos.color = Color.red;
		Gizmos.DrawWireSphere(groundedInnerCastEnd, widthScale);

		if(previousParentPlatform) {
			Gizmos.color = Color.magenta;
			Gizmos.DrawLine(transform.position, previousParentPlatform.transform.position);
		}

		Gizmos.color = Color.blue;
		if(forwardIsClear)
			Gizmos.color = Color.cyan;

		// Drawing spheres for testing forward clearance
		Gizmos.DrawWireSphere(transform.position + new Vector3(0.0f, forwardClearanceHeight, 0.0f) +
			new Vector3(Mathf.Sign(movement.direction.x) * forwardClearanceDist, 0.0f, 0.0f), 0.5f);

		Gizmos.color = Color.blue;
		if(stairClimbingActive)
			Gizmos.color = Color.cyan;
		
		// Drawing spheres for testing upper forward clearance
		Gizmos.DrawWireSphere(transform.position + new Vector3(0.0f, upperForwardClearanceHeight, 0.0f) +
			new Vector3(Mathf.Sign(movement.direction.x) * upperForwardClearanceDist, 0.0f, 0.0f), 0.5f);

	}
	
	public virtual void GroundedActions() {
		capCollider.material = physicsMaterial;

		// Landing is ignored for 0.1 s after a jump so the take-off frame is not read as a
		// landing.
		if(Time.time > lastJump + 0.1F) {
			if(jump.jumping) {
				jump.jumping = false;
				lastLanding = Time.time;

				SendMessage("DidLand", SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	public virtual void ApplyJumping() {

		if(objRigidbody.isKinematic)
			return;

		Vector3 velocity = objRigidbody.velocity;

		// Allow jumping while firmly on the ground, or
		// Allow a jump during the hangTime of movement.jumping
		// Allow a jump to grab something
		// Test if we have landed recently (this assignment to velocity would normally make us shoot up
		// Don't want to jump while we're first standing to give some weight to the character

		if((grounded && ignoreGravity) || jump.jumping || grabTarget || (GetHangTime() < jump.gracePeriod)) {
			if(!jump.jumping || grabTarget) {	
				
				// A press counts if it came within jump.timeout, so presses made just before
				// landing are buffered.
				if(jump.enabled && Time.time < jump.lastButtonTime + jump.timeout && Time.time > lastLanding + nextJumpDelay) { // Jump but only if we waited a little after landing
					
					// The friction material is removed while airborne so walls do not hold the
					// knight. GroundedActions puts it back.
					capCollider.material = null; // So we can handle being stuck
					
					UnGrab();
					
					objRigidbody.velocity = new Vector3(objRigidbody.velocity.x,
						CalculateJumpVerticalSpeed(jump.height), objRigidbody.velocity.z);
					
					grounded = false;
					lastJump = Time.time;
					// Also blocks a second jump or a grab for nextJumpDelay after this one.
					lastLanding = Time.time; // Keeps us hanging after a jump the same as after a landing
					
					SendMessage("DidJump", SendMessageOptions.DontRequireReceiver);
					
				}
				
			}
		}
	}

	public virtual void ApplyGravity() {

		bool holdingJump = cInput.GetButton("Jump");

		if(jump.jumping && !jump.reachedApex && (movement.verticalSpeed <= 0)) {
			jump.reachedApex = true;
			SendMessage("DidJumpReachApex", SendMessageOptions.DontRequireReceiver);
		}

		// If we're grounded, don't fall
		// The regular slow gravity hold
		if(grounded)
			if(!movement.isMoving || !ignoreGravity)
				objRigidbody.AddForce(new Vector3(0, -movement.gravity, 0), ForceMode.Acceleration);

		// Do the regular acceleration for a falling object
		if(!grounded) {

			// Stop accelerating once the maximum fall speed is reached
			if(objRigidbody.velocity.y <= -movement.maxFallSpeed)
				return;

			// Lighter gravity only while rising with Jump held gives jump height that depends on
			// how long the button is held.
			if((objRigidbody.velocity.y > 0) && (holdingJump == true)) {
				// Lighter gravity while rising with jump held
				objRigidbody.AddForce(new Vector3(0, -movement.jumpGravity, 0), ForceMode.Acceleration);
			} else {
				objRigidbody.AddForce(new Vector3(0, -movement.gravity, 0), ForceMode.Acceleration);
			}
		}
	}	

	public virtual void ApplyGrabbing () {

		if(GrabStyle.Cling == grabStyle) {

			// Lock our position to that of the ledge
			objRigidbody.MovePosition(grabTarget.transform.position + grabOffset);
			// Cling fixes the position every step. Velocity is cleared so no momentum remains on
			// release.
			rigidbody.velocity = new Vector3(0, 0, 0);
			movement.hangTime = 0; // Prevent any animation stuff

			// Immediately, face towards the target
			objRigidbody.rotation = Quaternion.Slerp(objRigidbody.rotation, Quaternion.LookRotation(new Vector3(
				grabTarget.transform.position.x - transform.position.x, 0, -0.01F)), Time.deltaTime * 15);

			// Detecting when we land, release
			if(grounded)
				UnGrab();

		} else if(GrabStyle.Swing == grabStyle) {

			movement.hangTime = 0; // Prevent any animation stuff

			// Detecting when we land, release
			if(grounded)
				UnGrab();

			UpdateFacing();

		} else if(GrabStyle.Balance == grabStyle) {

			if(!grounded)
				UnGrab();
			else {

				BalanceObject balanceObject = grabTarget.GetComponent(typeof(BalanceObject)) as BalanceObject;
				Vector3 difference = transform.position - grabTarget.transform.position;

				// Drifts back toward the balance point only while idle. Example: offset 1,
				// balanceProportion 2 and deltaTime 0.02 move 0.04 per step.
				if(!IsMoving() && Mathf.Abs(difference.x) > balanceObject.horizontalTolerance) {

					objRigidbody.MovePosition(transform.position - new Vector3(difference.x, 0.0f, 0) *
				 		balanceObject.balanceProportion * Time.deltaTime);
					
				}
			}

			UpdateFacing();
			
		}
	}

	public virtual float CalculateJumpVerticalSpeed (float targetJumpHeight) {
		// From the jump height and gravity we deduce the upwards speed
		// for the character to reach at the apex.
		
		float initialVelocity = Mathf.Sqrt(2 * targetJumpHeight * movement.jumpGravity);

		// Compensate for falling platforms.
		if(parentPlatform)
			initialVelocity += parentPlatform.rigidbody.velocity.y;

		return initialVelocity;
	}
	
	public virtual void DidJump () {
		jump.jumping = true;
		jump.reachedApex = false;
		jump.maxApex = (int)(knightTransform.position.y);
		jump.lastStartHeight = knightTransform.position.y;
		jump.lastButtonTime = -10;
	}

	// Added to prevent empty function errors
	public virtual void DidLand()
	{
	
	}

	public virtual void Update() {
		if(!canControl)
			return;
		
		// We always want to check jump once per frame, otherwise when opening menues, etc
		// we can queue jumps which we don't want.
		if(cInput.GetButtonDown("Jump")) {
			jump.lastButtonTime = Time.time;
		}

		// Pressing down lets go of any grab.
		if(IsGrabbing() && cInput.GetAxis("Vertical") < 0) {
			UnGrab();
		}
	}

	public virtual void HitGrabbableObject (Transform hit) {
		
		if(isDead)
			return;
		
		if(Time.time < lastJump + nextJumpDelay) // Don't grab when we've jumped recently
			return;
		
		if(grabTarget || grounded) {
			return;
		}

		// Ledges can only be caught after the apex, never on the way up.
		if(!jump.reachedApex)
			return; // Don't grab when its on the way up.

		Vector3 offset = defaultGrabOffset;
		// The default offset (1.5, -1.5, 0) is mirrored when the ledge is to the right, so the
		// knight hangs 1.5 to its left and 1.5 below.
		if(hit.transform.position.x > transform.position.x)
			offset.x = -offset.x; // Handle them being on either side of the target

		Grab(hit, offset, GrabStyle.Cling);
		
		if(grabEffect) // Spawn a grabbing effect at the target
			Instantiate(grabEffect, hit.transform.position, Quaternion.identity);
	}

	public virtual void HitHangableObject (Transform hit) {
		
		if(isDead)
			return;
		
		if(Time.time < lastJump + nextJumpDelay) // Don't grab when we've jumped recently
			return;

		if(grabTarget || grounded) {
			return;
		}

		HangableObject hangable = hit.gameObject.GetComponent(typeof (HangableObject)) as HangableObject;
		Grab(hit, hangable.offset, GrabStyle.Swing);

		if(grabEffect) // Spawn a grabbing effect at the target
			Instantiate(grabEffect, hit.transform.position, Quaternion.identity);

		// This is okay since we never reparent objects
		SpringJoint joint = gameObject.AddComponent(typeof(SpringJoint)) as SpringJoint;

		joint.connectedBody = hit.rigidbody;
		joint.minDistance = 0;
		joint.maxDistance = 0;
		joint.spring = 2000;
	}

	public virtual void HitBalanceObject (Transform hit) {
		
		if(isDead)
			return;
		
		// Balance grabs skip the grounded and jump-delay checks because they start while standing.
		if(grabTarget) { // Disable a second, similar grab, we can change this and lock the knight in for a certain amount of time
			return;
		}

		Grab(hit, new Vector3(0.0f, 0.0f, 0.0f), GrabStyle.Balance);
	}

	public virtual void Grab (Transform target, Vector3 offset, GrabStyle style) {
		// Perform some sort of special move - a grapple, a push, etc.
		grabTarget = target;
		grabOffset = offset;
		grabStyle = style;

		SendMessage("OnGrab", SendMessageOptions.DontRequireReceiver);
	}

	public override void UnGrab () {
		// ungrab the object

		if(GetComponent(typeof(Joint))) {
			// Removes the SpringJoint added by HitHangableObject. Other grab styles have none.
			Destroy(GetComponent(typeof(Joint)));
		}

		grabTarget = null;

		SendMessage("OnRelease", SendMessageOptions.DontRequireReceiver);
	}
	
	/* BEHAVIOR CALLS - Respond with context specific data about the player */

	public virtual float GetHangTime() {
		return movement.hangTime;
	}

	public virtual bool IsMoving() {
		return movement.isMoving;
	}

	public virtual bool IsInputApplied() {
		return movement.inputApplied;
	}

	public virtual bool IsJumping() {
		return jump.jumping;
	}
	
	public virtual bool IsGrounded() {
		return grounded;
	}

	public virtual bool IsGrabbing() {
		return (grabTarget != null);
	}

	public virtual GrabStyle GetGrabStyle() {
		return grabStyle;
	}

	public virtual Transform GetGrabTarget() {
		return grabTarget;
	}

	public virtual Vector3 GetDirection() {
		return transform.forward;
	}
	
	public virtual Vector3 GetInputDirection() {
		return movement.inputDirection;
	}

	public virtual Vector3 GetVelocity() {
		return objRigidbody.velocity;
	}
	
	public virtual void Reset () {
		gameObject.tag = "Player";
	}
	
	public override void SetDeathState(bool input) {
		isDead = input;
	}
	
	public virtual void Main () {}
}
