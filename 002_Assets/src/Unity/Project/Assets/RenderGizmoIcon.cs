/*
 * Draws the icon named by texture at this object's position as a Scene view gizmo.
 */
using UnityEngine;

public class RenderGizmoIcon : MonoBehaviour {
	/// <summary>
	/// Icon file name passed to Gizmos.DrawIcon.
	/// </summary>
	public string texture;
	
	public void OnDrawGizmos() {
		Gizmos.DrawIcon (transform.position, texture);
	}
}
