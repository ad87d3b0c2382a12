using UnityEngine;
using System.IO;

// Attach this script to any component in any GameObject in each unity project where you need to take a screenshot of the game play

public class TakeScreenshot: MonoBehaviour {

	private int screenshotCount;
	
	void Update(){
		
		// pressing F9 will capture a screenshot
		if(Input.GetKeyDown("f9")){
			string fileName;
			
			do{
				screenshotCount += 1;
				fileName = "screenshot" + screenshotCount + ".png";
			} while (File.Exists(fileName));
			
			Debug.Log("Took screenshot with name \"" + fileName + "\"");
			Application.CaptureScreenshot(fileName);
		}
	}
}
