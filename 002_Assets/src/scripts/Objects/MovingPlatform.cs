/*
 * Moves a rigidbody along a Spline by a normalized position from 0 to 1 each physics step.
 * GetNewPosition advances that position by style: ping-pong, wrap-around, or a toggle that runs
 * forward while active and back while not. FixedUpdate shapes it with runCurve and moves the body.
 * When the position turns to falling or rising, children receive MovingPlatformCycleEnd or
 * MovingPlatformCycleBegin. InputOn and InputOff set isRunning relative to initiallyActive.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
[System.Serializable]
public class MovingPlatform : MonoBehaviour, ITrap {
	public float initialPosition;
	private float lastPosition;
	[System.Serializable]
	public enum PlatformStyle{
		PingPong,
		Looping,
		Toggle
	};
	
	private bool movingForward = true;
	private float timeCount;
	private float toggleCount;
	
	public float traversalTime = 2f;
	
	public bool initiallyActive = true;
	public bool isRunning;
	
	public bool rotateOnSpline;
	public bool splineIsLocal = true;
	public Spline spline;
	
	private Rigidbody rb;
	
	public PlatformStyle style = PlatformStyle.PingPong;
	
	public AnimationCurve runCurve = AnimationCurve.EaseInOut(0,0,1,1);
	
	public void Awake(){
		rb = rigidbody;
		if (splineIsLocal) spline = transform.GetComponent(typeof(Spline)) as Spline;
		
		// Child SplineNodes move under a new sibling object so they stop following the platform's
		// transform as it moves.
		Component [] nodes = transform.GetComponentsInChildren(typeof(SplineNode));
		if (nodes.Length > 0){
			GameObject newObject = new GameObject();
			newObject.name = name + "Nodes";
			
			for(int i = 0, l = nodes.Length; i < l; i++){
				nodes[i].gameObject.transform.parent = newObject.transform;
			}
			newObject.transform.parent = transform.parent;
		}
		
		// Starts part-way through a traversal; e.g. initialPosition 0.25 with traversalTime 2
		// gives timeCount 0.5.
		timeCount = initialPosition * traversalTime;
		lastPosition = initialPosition;
		isRunning = initiallyActive;
	}
	
	
	public void Start () {
		if (Application.isPlaying) 
			SendCycleStartMessage();
	}
	
	public void FixedUpdate () {
		if (!rb) return;
		float newPosition = GetNewPosition();
		
		if (isRunning || style == PlatformStyle.Toggle)
			newPosition = runCurve.Evaluate(newPosition);
	
		// In Looping mode the wrap from near 1 to near 0 sends the end message, and the next rise
		// sends the start message.
		if (newPosition > lastPosition && !movingForward) 
			SendCycleStartMessage();
		if (newPosition < lastPosition && movingForward)
			SendCycleEndMessage();
		
		rb.MovePosition(spline.GetPositionOnSpline(newPosition));
		
		if (rotateOnSpline)
			rb.MoveRotation(spline.GetOrientationOnSpline(newPosition));
		
		lastPosition = newPosition;
	}
	
	public float GetNewPosition(){
		float newPosition;
	
		if (style == PlatformStyle.Toggle) 
			newPosition = GetTogglePosition();
		else if (!isRunning) 
			newPosition = lastPosition;
		else{
			timeCount += Time.deltaTime;
			
			switch(style){
			case PlatformStyle.PingPong:
				// E.g. timeCount 3, traversalTime 2: 1.5 becomes 0.5 on the way back here, or 0.5
				// after wrapping under Looping.
				newPosition = Mathf.PingPong(timeCount/traversalTime, 1f); break;
			case PlatformStyle.Looping:
				newPosition = Mathf.Repeat(timeCount/traversalTime, 1f); break;
			default:
				newPosition = lastPosition; break;
			}
		}
		
		return newPosition;
	}
	
	public float GetTogglePosition(){
		// Counts up while running and down otherwise, clamped to 0..traversalTime; e.g.
		// toggleCount 1 of 2 gives 0.5.
		toggleCount = isRunning ? toggleCount + Time.deltaTime : toggleCount - Time.deltaTime;
		toggleCount = Mathf.Clamp(toggleCount, 0, traversalTime);
		
		return Mathf.Lerp(0, 1, toggleCount/traversalTime);
	}
	
	public void InputOn(){
		// An initially active platform stops here, and an initially idle one starts.
		isRunning = !initiallyActive;
	}
	
	public void InputOff(){
		isRunning = initiallyActive;
	}
	
	public void SendCycleStartMessage(){
		BroadcastMessage("MovingPlatformCycleBegin", SendMessageOptions.DontRequireReceiver);
		movingForward = true;
	}
	
	public void SendCycleEndMessage(){
		BroadcastMessage("MovingPlatformCycleEnd", SendMessageOptions.DontRequireReceiver);
		movingForward = false;
	}
	
	public Spline GetSpline(){
		return spline;
	}
	
	public Rigidbody GetPlatform(){
		return rb;
	}
}
