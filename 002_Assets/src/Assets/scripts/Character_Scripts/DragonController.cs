using UnityEngine;
using System.Collections;
using UnityScript.Lang;

[System.Serializable]
[AddComponentMenu("Scripts/Character Scripts/Dragon Controller")]

public partial class DragonController : Controller 
{
	
	public Transform fireball;
	[System.NonSerialized]
	public Array targets;		
	public Transform speechBubble;
	bool speechBubbleVisible ;
	
	Transform dragon;		//player object
	DragonAnimation animator;		//object that controls the animation of the player
	Transform head;		//head of the player
	Transform knight;
	
	bool moving = false;
	bool eating = false;
	
	int stage;		//tracks the amount of events that have taken place for the level and triggers more when needed
	
	[System.Serializable]
    class StageSettings
    {
        public float delay;
        public Transform[] outputs;
    }
	[SerializeField]
	StageSettings[] stageSettings;

	
	public virtual void Awake ()
	{
		dragon = transform;			//cache return transform
		animator = GetComponent (typeof(DragonAnimation)) as DragonAnimation;
		targets = new Array();
		head = GameObject.Find("DragonJaw").transform;
		knight = GameObject.Find("KnightBase").transform;
	}
	//coroutine to keep firing every two seconds
	public virtual IEnumerator KeepShooting ()
	{
		yield return new WaitForSeconds(Random.Range(0.9f,1.5f));
		KnightController knightScript = knight.GetComponent(typeof(KnightController)) as KnightController; 
	
		// The loop ends as soon as the dragon flies or eats; Landed is what starts it again.
		while (!moving && !eating)
		{
			if (!Util.IsKnightDying(knight) || targets.length > 0)
			{
				StartCoroutine(BreatheFireball());
				yield return new WaitForSeconds(Random.Range(1.5f,2.5f));			//the time between each fireball shoot.
			}
			yield return typeof(WaitForEndOfFrame);
		}
	}
	
	//creates the fireball and assigns a target to launch towards
	public virtual IEnumerator BreatheFireball ()
	{
		Transform target = GetNextTarget();
		if (target)
		{
			SendMessage("Fireball", SendMessageOptions.DontRequireReceiver);
			Transform fire = Instantiate(fireball, head.position, Quaternion.identity) as Transform;
			FireballController script = fire.GetComponent(typeof(FireballController)) as FireballController;	
			// The fireball rides on the jaw for half a second, then is detached before it is aimed
			// and launched.
			fire.parent = head;
			yield return new WaitForSeconds(0.5f);
			fire.parent = null;
			script.SetTarget(target);
			StartCoroutine(script.Launch());
		}
	}

	//returns the next target needing to be shot at. Either the knight, or valid villager targets.
	public virtual Transform GetNextTarget ()
	{

		// Within 15 units of the knight nothing is targeted, so BreatheFireball spawns no
		// fireball.
		if (Vector3.Distance(head.position, knight.position) < 15)
			return null;

		Transform target = knight;

		//get all bodies
		GameObject[] bodies = GameObject.FindGameObjectsWithTag("Bodies");
		Transform closest = null; 
		float distance = 10000;
		
		int dragonHeadLayerMask = 1 << 10;
		int knightLayerMask = 1 << 0;
		int viewRangeLayerMask = dragonHeadLayerMask | knightLayerMask;
		//find closest body
		for (int i = 0; i < bodies.Length; i ++)
		{
			
			GameObject body = bodies[i];
			//get distance
			float d = Vector3.Distance(head.position, body.transform.position);
			//check if the body has line of sight for the dragon to shoot them if not, do not target them.
			bool isVisible = !Physics.Linecast(head.position, body.transform.position, viewRangeLayerMask);
			// Only bodies closer than 10000 and with no collider on layers 0 or 10 between the
			// head and them are picked; the nearest wins, otherwise the knight stays the target.
			if (d < distance && isVisible)
			{
				distance = d;
				closest = body.transform;
				target = closest;
			}
			
		}
		return target;
	}
	
	public virtual void Landed ()
	{
		moving = false;
		StartCoroutine(KeepShooting());
	}
	
	public virtual void TakeoffFinished ()
	{
		knight.SendMessage("AllowRespawn");
	}

	//checks if the knight has entered the clouds and triggers the eating action 
	public virtual IEnumerator OnTriggerEnter (Collider hit)
	{		
		// Triggers are ignored while flying or eating, so the knight cannot be eaten twice in one
		// pass.
		if (moving || eating)
			yield break;
		
		if (Util.IsKnight(hit)) {

			yield return StartCoroutine(EatObject(hit.transform));
			yield return StartCoroutine(Fly());
		}
	}

	//autonomous eating of any valid object and executes peopleeating code
	public virtual IEnumerator EatObject (Transform target)
	{
		// Eating takes 3.5 s in total, and the knight's control is off for all of it.
		if (eating)
			yield break;
		
		eating = true;
		KnightController knightController = knight.GetComponent(typeof(KnightController)) as KnightController; 

		if (knightController)
			knightController.SetControllable(false);	
		
		SendMessage("Eat", SendMessageOptions.DontRequireReceiver);
		yield return new WaitForSeconds(1.8f);
		target.SendMessageUpwards("Eat", SendMessageOptions.DontRequireReceiver);
		yield return new WaitForSeconds(1.7f);
		
		eating = false;
		if (knightController)
			knightController.SetControllable(true);
	}

	//triggers an increment in the stage and starts the flight animation
	public virtual IEnumerator Fly ()
	{
		// The stage is read before the increment, so the first flight runs stageSettings[0]; past
		// the array end nothing is triggered but stage still counts up.
		StartCoroutine(TriggerStageOutputs(stage));
		stage ++;
		moving = true;
		yield return StartCoroutine(animator.Fly ());
	}

	//in charge of events that will take place during each stage of the fly cycle.
	public virtual IEnumerator TriggerStageOutputs(int currentStage)
	{

		if (currentStage < stageSettings.Length)
		{
			// A delay over 2 counts as a cutscene: letterbox and camera on the dragon, for example
			// delay 4 gives 4 s, then outputs, then 2 s more before returning to the knight.
			if (stageSettings[currentStage].delay > 2)
			{
				MainController.LetterBoxIn (); 
				CameraScrolling script = Camera.main.GetComponent(typeof(CameraScrolling)) as CameraScrolling; 
				script.SetTarget(dragon);
			}
					
			
			yield return new WaitForSeconds(stageSettings[currentStage].delay);
					
			//goes through the outputs assigned to the stage that should trigger at the specific time
			foreach (Transform output in stageSettings[currentStage].outputs)
			{
				output.SendMessage("InputOn", SendMessageOptions.DontRequireReceiver);
			}
			
			if (stageSettings[currentStage].delay > 2)
			{
				yield return new WaitForSeconds(2);		//the time that it takes the dragon to finish flying to the new mountain. This time doesn't need to be edited
				MainController.LetterBoxOut (); 
				CameraScrolling script = Camera.main.GetComponent(typeof(CameraScrolling)) as CameraScrolling; 
				script.SetTarget(knight);
			}
			
		}
	}
	
	public virtual void WeightedDown ()
	{
		StartCoroutine (Fly ());
	}
	
	public virtual void Main ()
	{
	}


}
