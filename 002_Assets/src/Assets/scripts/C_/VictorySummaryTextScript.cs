/*
 * Fills the victory summary on Start with the level's deaths and time and their par values from
 * MainController. It removes the widget stamp if no widget was captured. The first "InputOn" then
 * opens the victory menu.
 */
using UnityEngine;
using System.Collections;
using UnityScript.Lang;

[System.Serializable]
public class VictorySummaryTextScript : MonoBehaviour
{
	public TextMesh deathCountObject;
	public TextMesh deathParCountObject;
	public TextMesh timeObject;
	public TextMesh timeParObject;
	
	public GameObject widgetStamp;
	
	private bool triggered;
	
	public VictorySummaryTextScript() {}
	
	public virtual void Start()
	{
		// Adding to an empty string turns the numbers into text for the meshes.
		deathCountObject.text = string.Empty + MainController.deathsInLevel;
		deathParCountObject.text = string.Empty + MainController.GetInstance().currentDeathPar;
		timeObject.text = string.Empty + MainController.GetInstance().ConvertTimer(MainController.timeSpentInLevel);
		timeParObject.text = string.Empty + 
			MainController.GetInstance().ConvertTimer(MainController.GetInstance().currentTimePar);
		
		if (widgetStamp && !MainController.widgetCaptured) Destroy(widgetStamp);
	}
	
	public virtual IEnumerator InputOn()
	{
		// triggered lets only the first InputOn go on; later ones end the coroutine at once.
		if (triggered) yield break;
		
		triggered = true;
		// Waits one frame before the menu is shown.
		yield return null;
		MainController.ShowVictoryMenu();
	}
}
