using UnityEngine;

[System.Serializable]
[AddComponentMenu("Scripts/Death/Flatten Knight")]
// Class to apply the flatten knight effect without any disintegration logic. Removes transforms, that's all.
public class FlattenKnight : DeathEffect
{
	// Remove all the child transforms
	void Start ()
	{
		foreach (Transform t in transform) {
			Destroy (t.gameObject);
		}
	}
}
