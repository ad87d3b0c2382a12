/*
 * Spawns bodies on a loading cart, one per death in the level, and tells the Animator when loading
 * is done. Start gathers the body slots among the children and reads the death count. Update then
 * sends "InputOn" to one slot at a time until the slots or the deaths run out.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
[AddComponentMenu ("Scripts/Character Scripts/Cart Knight Script")]
public class CartKnightScript : MonoBehaviour
{
	public string bodyTargetName;
	public float bodySpawnIntervalDelay;
	public float bodySpawnStartDelay;

	private int bodyCount;
	private int deathCount;
	private float startTime;
	private float lastBodyTime;
	private ArrayList targets;
	private Animator animator;

	public CartKnightScript()
	{
		bodyTargetName = string.Empty;
		bodySpawnIntervalDelay = 0.2f;
		bodySpawnStartDelay = 1.0f;
	}

	public virtual void Start()
	{
		animator = GetComponent(typeof(Animator)) as Animator;
		startTime = Time.time;
		targets = Util.FindChildrenRecursive(transform, bodyTargetName);
		deathCount = MainController.deathsInLevel;
	}
	
	public virtual void Update()
	{
		// Bodies stop at whichever is smaller, the slot count or the death count. For example,
		// with 5 slots, 3 deaths, a 1s start delay and a 0.2s interval, bodies go out at about
		// 1.0s, 1.2s and 1.4s. After that, LoadingFinished is set on every frame. With 0 deaths it
		// is set on the first frame.
		if (bodyCount < targets.Count && bodyCount < deathCount)
		{
			if (Time.time - startTime >= bodySpawnStartDelay &&
				Time.time - lastBodyTime >= bodySpawnIntervalDelay)
			{
				(targets[bodyCount] as Transform).SendMessage("InputOn");
				bodyCount++;
				lastBodyTime = Time.time;
			}
		}
		else
		{
			animator.SetBool("LoadingFinished", true);
		}
	}
}
