/*
 * Plays a timed credits sequence: run as a coroutine, InputOn spawns two sets of prefabs, retunes
 * and fires the crushers, then fades out and completes the level. Start must run first, since it
 * caches the player's KnightController and one OldCrusherController per crusher Transform. Spawned
 * objects that Util.IsKnight accepts get the player's knight parts and a tinted transparent look.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Scripts/Level Scripts/Credits Finale")]
[System.Serializable]
public class CreditsFinale : MonoBehaviour {

	public CreationEntry[] initialEntries;
	public CreationEntry[] upliftEntries;
	
	public Transform[] crushers;
	private OldCrusherController[] crusherControllers;
	
	private KnightController knightScript;
	private KnightComponents knightParts;
	
	[System.Serializable]
	public class CreationEntry {
		public Transform prefab;
		public Transform spawnPoint;
		[System.NonSerialized]
		public Transform obj;
	}
	
	public void Start () {
		knightScript = (KnightController) GameObject.FindGameObjectWithTag("Player").GetComponent(typeof(KnightController));
		crusherControllers = new OldCrusherController[crushers.Length];
		
		for (var i = 0; i < crushers.Length; i++)
			crusherControllers[i] = (OldCrusherController) crushers[i].GetComponent(typeof(OldCrusherController));
	}
	
	/// <summary>
	/// From the call, steps land at about 5 s (initial spawn), 8.1 s (uplift spawn, crusher
	/// retune), 10, 10.4 and 10.8 s (uplift removed, three triggers), 12.9 s (final trigger) and
	/// 13.9 s (fade). Knight parts are read first because AlterKnight, reached through
	/// CreateObjects, applies them.
	/// </summary>
	public IEnumerator InputOn () {
		knightParts = knightScript.GetKnightParts();
	
		//Delay
		yield return new WaitForSeconds (5f);
		CreateObjects(initialEntries);

		yield return new WaitForSeconds (3.1f);
		CreateObjects(upliftEntries);
		
		foreach (OldCrusherController crusher in crusherControllers){
			crusher.rechamberTime = .2f;
			crusher.crushTime = .1f;
			crusher.pressTime = 0;
			crusher.readyTime = 0;
		}
		
		yield return new WaitForSeconds (1.9f);
		DestroyObjects(upliftEntries);
		
		TriggerCrushers();
		
		yield return new WaitForSeconds (.4f);
		
		TriggerCrushers();

		yield return new WaitForSeconds (.4f);
		
		TriggerCrushers();
		
		yield return new WaitForSeconds (2.1f);
		
		foreach (OldCrusherController crusher in crusherControllers){	
			crusher.rechamberTime = .2f;
			crusher.crushTime = .1f;
			// Same timings as before except pressTime, which goes from 0 to 100 for the last
			// trigger.
			crusher.pressTime = 100;
			crusher.readyTime = 0;
		}

		TriggerCrushers();
		yield return new WaitForSeconds (1f);

		StartCoroutine(MainController.FadeToBlack());
		// Only the call-to-action coroutine is waited on before the level completes; the fade runs
		// alongside it.
		yield return StartCoroutine(MainController.DisplayCallToAction());
		StartCoroutine(MainController.LevelComplete());
	}
	
	public void TriggerCrushers(){
		foreach (OldCrusherController crusher in crusherControllers)
			crusher.InputOn();
	}

	public void CreateObjects (CreationEntry[] entries) {
		foreach (CreationEntry entry in entries){
			entry.obj = Instantiate(entry.prefab, entry.spawnPoint.position, entry.spawnPoint.rotation) as Transform;
			if (Util.IsKnight(entry.obj))
				AlterKnight(entry.obj);
		}
	}
	
	/// <summary>
	/// Needs CreateObjects to have run on the same array, since it destroys the instance stored in
	/// each entry's obj.
	/// </summary>
	public void DestroyObjects (CreationEntry[] entries) {
		foreach (CreationEntry entry in entries)
			Destroy(entry.obj.gameObject);
	}
	
	public void AlterKnight(Transform ghost){
		KnightSwapping.SetKnightParts(ghost, knightParts);
		
		Component [] renderers = ghost.GetComponentsInChildren(typeof(SkinnedMeshRenderer));
		
		foreach (SkinnedMeshRenderer knightPart in renderers){
			knightPart.enabled = true;
			
			foreach (Material m in knightPart.materials){
				m.shader = Shader.Find("Transparent/Bumped Specular");
				m.SetColor("_Color", new Color(0, 0.83f, 1, 1) );
				m.SetColor("_SpecColor", new Color(0.9f, 0.99f, 1, 1) );
			}
		}
	}
}
