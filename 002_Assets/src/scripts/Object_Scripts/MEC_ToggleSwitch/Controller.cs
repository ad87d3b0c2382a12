/*
 * Turns the object by turnAmount degrees about one axis each time its input changes, easing along
 * turnCurve over turnTime. InputOn and InputOff feed BeginTurn, which ignores a repeated value,
 * records the start rotation and time, and sets running. Update then rebuilds the rotation from
 * that start every frame, and EndTurn snaps it to the full turn.
 */
using UnityEngine;

using UnityScript.Lang;

public class MEC_ToggleSwitch : MonoBehaviour {
	public  AnimationCurve turnCurve = AnimationCurve.Linear(0,0,1,1);
	public  float turnAmount =  90.0f;
	public  float turnTime =  0.5f;
	public  RotationAxis rotateAbout =  RotationAxis.Y;
	
	private  float convertedTurnAmount;
	private  Quaternion startRotation;
	private  float startTime;
	private  bool running;
	private  Transform t;
	private  bool lastInput;
	
	  public virtual void  Awake (){
		t = transform;
		convertedTurnAmount = turnAmount * Mathf.Deg2Rad;
	}
	
	  public virtual void  Update (){
		if (running){
			float time = (Time.time - startTime)/ turnTime;
			time = Mathf.Clamp01(time);
			float percentage = turnCurve.Evaluate(time);
			Vector3 dir = Vector3.zero;
			dir[(int )rotateAbout] = 1;
			t.rotation = startRotation;
			t.RotateAround(dir, percentage * convertedTurnAmount);
			if (startTime+turnTime < Time.time)
				EndTurn();
		}
	}
	
	 public virtual void  InputOn (){
		BeginTurn(true);
	}
	 public virtual void  InputOff (){
		BeginTurn(false);
	}
	 public virtual void  BeginTurn ( bool input  ){
		if (lastInput == input)
			return;
		lastInput = input;
		// Snap an unfinished turn to its end, so the next turn starts from there.
		if (running)
			EndTurn();
		startRotation = t.rotation;
		startTime = Time.time;
		running = true;
	}
	 public virtual void  EndTurn (){
		Vector3 dir = Vector3.zero;
		dir[(int )rotateAbout] = 1;
		t.rotation = startRotation;
		t.RotateAround(dir, convertedTurnAmount);
	}
}
