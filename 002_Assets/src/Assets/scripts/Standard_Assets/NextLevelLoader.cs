/*
 * When the knight enters this trigger, it plays the level-complete sequence once. It blocks
 * pausing and knight control, plays this object's audio, spawns the grab effect and hands the view
 * to an animated victory camera. It then waits for MainController's time dilation to finish before
 * resetting camera scrolling, starting LevelComplete and spawning the victory object.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class NextLevelLoader : MonoBehaviour
{
	public Transform grabEffect;
	public Vector3 grabEffectOffset;
	
	public AnimationCurve timeDilation;
	public float timeDilationDuration;
	public GameObject victoryCam;
	
	public GameObject victoryObject;
	public Vector3 victoryObjectPosition;
	
	private bool nextLevelReached = false;
	
	public virtual IEnumerator OnTriggerEnter( Collider hit  ){
		if( nextLevelReached )
		{
			yield break;
		}
		if( Util.IsKnight( hit ) )
		{
			// If the hit collider has no KnightController, the knight from Util.GetKnight is used
			// instead. Without either, the sequence does not run.
			KnightController knightController = hit.GetComponent<KnightController>();
			if( !knightController )
			{
				GameObject knight = Util.GetKnight();
				if( knight )
					knightController = knight.GetComponent<KnightController>();
			}
			if( !knightController )
			{
				yield break;
			}
			MainController.AllowPause( false );
			
			// The flag is set before the first yield, so later entries during the sequence stop at
			// the check above.
			nextLevelReached = true;
			knightController.SetControllable( false );
			audio.Play();
			CameraScrolling cameraScript = Camera.main.GetComponent<CameraScrolling>();
			if( grabEffect )
			{
				Transform newEffect = (Transform)Instantiate( grabEffect, ( transform.position + grabEffectOffset ), Quaternion.identity );
				newEffect.transform.parent = transform;
			}
			
			
			if( victoryCam )
			{
				// The main camera is turned off only when the victory camera can animate;
				// otherwise an error is logged.
				if( victoryCam.animation )
				{
					Camera.main.gameObject.SetActive( false );
					victoryCam.gameObject.SetActive( true );
					victoryCam.animation.Play();
				}
				else
				{
					Debug.LogError( "Victory cam does NOT have an animation component!" );
				}
			}
			// Yielding on the started coroutine holds the next steps until the time dilation has
			// completed.
			yield return StartCoroutine(MainController.DilateTime( timeDilationDuration, timeDilation, victoryCam));
			cameraScript.Reset();
			StartCoroutine(MainController.LevelComplete());
			if( victoryObject )
				Instantiate( victoryObject, victoryObjectPosition, Quaternion.identity );
		}
	}
	
	public virtual void Main()
	{
	}
	
}
