/*
 * Destroys the object Util.GetParent returns for each corpse entering this trigger; other
 * colliders are ignored.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Traps/Destroy Body")]
[System.Serializable]
public class DestroyBody : MonoBehaviour {
	
	public virtual void OnTriggerEnter(Collider hit) 
	{
		// skip if not body
		if(!Util.IsCorpse(hit.transform)) return;
		
		// destroy
		Object.Destroy(Util.GetParent(hit.gameObject));
	}
}
