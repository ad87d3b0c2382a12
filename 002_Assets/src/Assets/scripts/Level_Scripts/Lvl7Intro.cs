/*
 * Plays a one-time cutscene on first trigger entry. The letterbox comes in and knight control is
 * turned off while the dragon flies and eats the gem. Then control returns and the letterbox goes
 * out.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Lvl7Intro : MonoBehaviour
{
	
	public Transform knight;
	public Transform dragon;
	public Transform gem;

	private bool entered = false;
	
	virtual public IEnumerator OnTriggerEnter()
	{
		if (entered)
			yield break;

        MainController.LetterBoxIn();

		// It is set before the first yield, so entries during the running cutscene also stop at
		// the check above.
		entered = true;

		KnightController knightController = (KnightController) knight.GetComponent(typeof(KnightController));
		DragonController dragonController = (DragonController) dragon.GetComponent(typeof(DragonController));

		knightController.SetControllable(false);

		yield return StartCoroutine_Auto(dragonController.Fly());

		yield return StartCoroutine_Auto(dragonController.EatObject(gem));

		knightController.SetControllable(true);

		// This call is not awaited, so the letterbox lifts while the dragon is still flying.
		StartCoroutine_Auto(dragonController.Fly());

        MainController.LetterBoxOut();

    }
}
