/*
 * Base for death effects such as FlattenKnight; holds only drop settings.
 */
using UnityEngine;

[System.Serializable]
public class DeathEffect : MonoBehaviour
{
	public float dropVelocity = 10;
	public float dropSpin = 360;
	public float timeToDrop;
}
