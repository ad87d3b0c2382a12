using UnityEngine;

[AddComponentMenu("Scripts/Level Scripts/Level Attributes")]
[System.Serializable]
public class LevelAttributes : MonoBehaviour {

	public Rect bounds;			//the level's bounds (world units), the camera stays inside them
	public int parDeaths;
	public int parTime;			//in seconds
	
	private static LevelAttributes instance;
	
	public static LevelAttributes GetInstance () {
		if (!instance)
			instance = (LevelAttributes) FindObjectOfType(typeof(LevelAttributes));
		return instance;
	}
	
	public Rect GetBounds () {
		return bounds;
	}
	
	//hand the pars to the main controller, start the level timer and fade the level in (the intro fades in itself)
	public void Start () {
		MainController mainController = MainController.GetInstance();
		if (!mainController) return;
		mainController.SetPars(parDeaths, parTime);
		mainController.StartCoroutine(mainController.StartLevel());
		if (Application.loadedLevel != 0)
			mainController.StartCoroutine(MainController.FadeIn());
	}
}
