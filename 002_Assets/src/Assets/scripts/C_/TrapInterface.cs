/*
 * Empty component that only adds a Trap Scripts menu entry.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu ("Scripts/Trap Scripts/Trap Interface")]
public class TrapInterface : MonoBehaviour
{
	public TrapInterface() {}
}
