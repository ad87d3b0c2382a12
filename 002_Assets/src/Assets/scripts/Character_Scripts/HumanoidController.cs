using UnityEngine;
using System.Collections;

[System.Serializable]
public class HumanoidController : Controller 
{
	[SerializeField]
	private Transform speechBubble;
	private bool speechBubbleVisible ;
	
	protected Transform knightTransform;		//cache knight transform
	protected Rigidbody objRigidbody;			//the rigidbody that the knight uses

	protected bool canControl = false;			//is the knight allowed to control himself
	protected KnightComponents knightParts;
	protected bool getNextModel = true;
	
	//everything used to make the players controls perfect
	[SerializeField]
	protected BaseMovement movement;
	[SerializeField]
	protected BaseJumping jump;
	[System.Serializable]
	public class BaseMovement 
	{
		public float runSpeed = 10.0f;								//player run speed (horizontal movement)
		
		[System.NonSerialized]
		public Vector3 direction = Vector3.zero;					//the player transform current direction
		[System.NonSerialized]
		public Vector3 inputDirection = Vector3.zero;				//the current input direction your pressing
		[System.NonSerialized]
		public float verticalSpeed = 0.0f;							//the current vertical speed of the player used to determine vertical direction and gravity speed
		public int inAirControlAcceleration = 30;					//the rate at which the player can change direction in mid air
		public float gravity = 100.0f;								//the current gravity taking place
		public float jumpGravity = 50.0f;							//the gravity that takes place while the player is inside his jumping phase
		public float maxFallSpeed = 20.0f;							//the max falling speed (terminal velocity)
		public float maxAcceleration = 110.0f;						//while grounded the characters max acceleration (rate of x axis velocity change)

		[System.NonSerialized]
		public bool isMoving = false;								//is the player currently moving beyond its isMovingThreshold
		[System.NonSerialized]
		public bool inputApplied = false;							//turns on and off when keyboard/gamepad input is detected
		[System.NonSerialized]
		public float hangTime = 0.0f;								//The convex in the apex of a parabola (the time where gravity had ignored your velocity for a brief moment at the apex of a jump)		
	}
	
	
	[System.Serializable]
	public class BaseJumping 
	{
		public bool enabled = true;									//enable/disable jumping
		
		//jumping control
		public float height = 5.0f;									//the max height of the jump
		[System.NonSerialized]
		public float timeout = 0.15f;								//how long before you can jump again
		[System.NonSerialized]
		public bool jumping = false;								//are you in the middle of the jump
		
		[System.NonSerialized]
		public int maxApex = 0;										//the highest point your jump will be
		[System.NonSerialized]
		public bool reachedApex = false;							//did your jump reach the maxApex limit
		public int maxFallHeight = 10;								//the maximum fall height you can have without taking damage while grounded
		
		//controlling jump
		[System.NonSerialized]
		public float lastButtonTime = -10.0f;						//the time your pressed the jump button to control the jump height
		[System.NonSerialized]
		public float lastStartHeight = 0.0f;						//used for determining fall damage
		[System.NonSerialized]
		public float gracePeriod = 0.15f;							//this is the grace time you are aloud to press the jump button before hitting the ground and still perform a jump
	}
	
	// Use this for initialization when the level begins
	public virtual void Awake ()
	{
		
		knightTransform = transform;			//cache return transform
		objRigidbody = rigidbody;				//cache return transform


		knightParts = KnightSwapping.GetRandomModel();	//get another knight
		Component[] allChildren = knightTransform.gameObject.GetComponentsInChildren(typeof(KnightFootStep));
		int i = 0;
		footSteps = new KnightFootStep[allChildren.Length];

		foreach (Component child in allChildren)
		{
			footSteps[i] = child as KnightFootStep;
			i++;
		}
		
	}
	
	KnightFootStep[] footSteps;
	
	
	public virtual void Spawn()
	{
	}
	
	public virtual void UnGrab()
	{
	}
	
	//Used by replay code
	public virtual KnightComponents GetKnightParts()
	{
		return knightParts;
	}
	
	public virtual void SetKnightParts(KnightComponents input)
	{
		getNextModel = false;
		knightParts = input;
		KnightSwapping.GetNextKnight(this.transform, knightParts);
	}
	
	public virtual void SwapKnights ()
	{
		if (getNextModel)
		{
			knightParts = KnightSwapping.GetRandomModel();	//get another knight
			KnightSwapping.GetNextKnight(this.transform, knightParts);
		}
		else
			getNextModel = true;
	}
	
	public virtual IEnumerator ShowSpeechBubble (Material mat) 
	{
		if (speechBubbleVisible)
			yield break;
		
		
		Transform bubble = Instantiate(speechBubble, new Vector3(knightTransform.position.x,knightTransform.position.y + knightTransform.lossyScale.y,0),Quaternion.identity) as Transform;
		bubble.renderer.material = mat;
		speechBubbleVisible = true;
		
		yield return new WaitForSeconds(5);
		Destroy(bubble.gameObject);
		speechBubbleVisible = false;
	}
	
	public virtual void SetDeathState (bool val)
	{
	
	}
	
	public virtual void SetControllable (bool controllable)
	{
		canControl = controllable;
	}
	
	public virtual void TurnOnFootSteps ()
	{
		foreach (KnightFootStep footStep in footSteps)
		{
			footStep.EnableFootSteps();
		}
	}
	
 	
	public virtual void TurnOffFootSteps ()
	{
		foreach (KnightFootStep footStep in footSteps)
		{
			footStep.DisableFootSteps();
		}
	}



	
	
}
