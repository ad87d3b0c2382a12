/*
 * On any key or mouse button press, sends "InputOn" to this object's scripts.
 */
using UnityEngine;

[System.Serializable]
public class InputOnAnyKey : MonoBehaviour
{
	public InputOnAnyKey() {}
	
	public virtual void Update()
	{
		if (Input.anyKeyDown)
		{
			gameObject.SendMessage("InputOn");
		}
	}
}
