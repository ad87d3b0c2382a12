using UnityEngine;

[System.Serializable]
[AddComponentMenu("Scripts/Character Scripts/NPC Animation")]
public class NPCAnimation : MonoBehaviour 
{
	public float runAnimationSpeedModifier = 1.5f;
	public float jumpAnimationSpeedModifier = 2.0f;
	public float idleAnimationSpeedModifier = 0.5f;
	public float hangTimeUntilFallingAnimation = 0.05f;

	public void Start () 
	{
		// stop all animations
		animation.Stop ();
		animation.wrapMode = WrapMode.Loop;

		// jump clamps, fall loops, both on their own layer
		int layerA = 1;

		AnimationState jumpAnimation = animation["KnightJump"];
		jumpAnimation.layer = layerA;
		// Multiplies the clip's current speed, so a speed of 1 becomes 2 with the default
		// modifier.
		jumpAnimation.speed *= jumpAnimationSpeedModifier;
		jumpAnimation.wrapMode = WrapMode.Clamp;
		
		AnimationState fallAnimation = animation["KnightFall"];
		fallAnimation.layer = layerA;
		fallAnimation.wrapMode = WrapMode.Loop;
		
		// scale run and idle animation speeds
		AnimationState runAnimation = animation["KnightRun"];
		runAnimation.speed *= runAnimationSpeedModifier;

		AnimationState idleAnimation = animation["KnightIdle"];
		idleAnimation.speed *= idleAnimationSpeedModifier;
	}
	
	public void Update () 
	{
		NPCController character = (NPCController)GetComponent(typeof(NPCController));

		// Play either run or idle animations depending on whether the character is moving
		if(character.IsMoving()){
			// Uses CrossFade's default fade length. Idle fades over 0.5 s.
			animation.CrossFade ("KnightRun");
		}else{
			animation.CrossFade ("KnightIdle", 0.5f);
		}
	}
}
