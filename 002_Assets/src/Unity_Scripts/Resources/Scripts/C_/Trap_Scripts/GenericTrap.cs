using UnityEngine;

[System.Serializable]
[RequireComponent(typeof(Collider))]
[AddComponentMenu("Scripts/Trap Scripts/Trap Interface")]

/// <summary>
/// This is geared at killing the player, using a death effect defined in the inspector
/// </summary>
public class GenericTrap : MonoBehaviour
{
	[SerializeField]
	private GameObject deathEffect = null;

	public void OnCollisionEnter (Collision hit)
	{
		hit.collider.SendMessage("KillWithEffect", deathEffect, SendMessageOptions.DontRequireReceiver);
	}
}
