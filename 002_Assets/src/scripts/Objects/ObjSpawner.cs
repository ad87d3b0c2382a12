/*
 * Spawns copies of objectTemplate at this position at most once per spawnDelay seconds while
 * running, keeping no more than maxSpawned alive at once.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ObjSpawner : MonoBehaviour {
	
	public Transform objectTemplate;
	public float spawnDelay = 1;
	public int maxSpawned = 10;
	public bool useThisObjectAsParent;
	public bool startAsActive = true;
	
	private bool running = true;
	
	private float lastSpawn;
	private List<Transform> createdObjects = new List<Transform>(0);
	
	public void Start () {
		running = startAsActive;
		lastSpawn = Time.time;
	}
	
	public void Update () {
		// InputOn and InputOff set running relative to startAsActive, so when it is true, InputOn
		// stops spawning.
		if (!running) return;
		if (Time.time < lastSpawn + spawnDelay) return;
		
		//Clear destroyed objects
		for (var i = 0; i < createdObjects.Count; i++) {
			if (!createdObjects[i]){
				createdObjects.RemoveAt(i);
				i--;
			}	
		}
		
		// lastSpawn stays unchanged here, so a spawn follows on the first frame after a slot
		// frees.
		if (createdObjects.Count >= maxSpawned) return;
			
		Transform newSpawn;
			
		newSpawn = Instantiate(objectTemplate, transform.position, transform.rotation) as Transform;
		if (useThisObjectAsParent) newSpawn.transform.parent = transform;
		
		lastSpawn = Time.time;
		
		createdObjects.Add(newSpawn);
	}
	
	
	public void InputOn () {
		running = !startAsActive;
	}
	
	
	public void InputOff () {
		running = startAsActive;
	}
}
