/*
 * Downloads the death positions for a level and build from a web endpoint and draws each one as a
 * magenta sphere gizmo. Start runs the request as a coroutine, ParseLocations turns the reply into
 * the locations array, and OnDrawGizmos reads that array. Because it also runs in edit mode, the
 * inspector's level and buildId values are used outside play.
 */
using UnityEngine;
using UnityScript.Lang;
using System.Collections;

[ExecuteInEditMode]
public class ViewDeathsFromDB : MonoBehaviour {
	
	public int level = 1;
	public int buildId = 2; //nothing higher than int32 please
	
	private Vector3[] locations = new Vector3[0];

	public void Start(){
		if(Application.isPlaying){
			// In play mode, the loaded level and the running build replace the inspector values.
			level = Application.loadedLevel;
			buildId = MainController.buildId;
		}
		StartCoroutine(GetData());
	}
	
	public IEnumerator GetData() {
		string url = Util.GetURL("getDeathLocations.php?level="+level+"&build="+buildId);

		WWW www = new WWW(url);
		
		yield return www;

		if(string.IsNullOrEmpty(www.error))
			ParseLocations(www.text);
			
	}
	
	public void ParseLocations(string response){
		string[] locArr = response.Split(new string[]{"<br>"}, System.StringSplitOptions.None);
		Array locPoints = new Array();
		foreach(string loc in locArr){
			string[] point = loc.Split(new string[]{","}, System.StringSplitOptions.None);
			// Each line is "x,y" parsed with the invariant culture, and z is always 0, so "1.5,2"
			// becomes (1.5, 2, 0); an empty line becomes the origin.
			locPoints.Push(loc.Length == 0 ? Vector3.zero : new Vector3(float.Parse(point[0], System.Globalization.CultureInfo.InvariantCulture), float.Parse(point[1], System.Globalization.CultureInfo.InvariantCulture), 0));
		}
		//point array has the last line as an empty integer
		//pop off the last line
		locPoints.Pop();
		locations = locPoints.ToBuiltin(typeof(Vector3)) as Vector3[];
	}
	
	public void OnDrawGizmos(){
		Gizmos.color = Color.magenta;
		foreach(Vector3 loc in locations){
			Gizmos.DrawSphere(loc, 0.3f);
		}
	}
}
