/*
 * Keeps the number object shown on one digit wheel and swaps it when a new one comes in.
 */
using UnityEngine;
using System.Collections;
using UnityScript.Lang;

[System.Serializable]
public class DeathCounterWheelScript : MonoBehaviour
{
	public DeathCounterWheelScript()
	{
		numbers = new ArrayList();
	}
	
	private ArrayList numbers;
	
	public virtual void Start()
	{
		
	}
	
	public virtual void Update()
	{
		
	}

	public virtual void AddNumber(GameObject numberObject)
	{
		// Old numbers are destroyed before the list is cleared, so only one number is left
		// afterward.
		foreach (GameObject obj in numbers) UnityEngine.Object.Destroy(obj);
		
		numbers.Clear();
		numbers.Add(numberObject);
	}
}
