using UnityEngine;

[System.Serializable]
public class BreakableWall : MonoBehaviour
{
	private Collider c;
	
	public virtual void Start(){
		c = collider;
	}
	public virtual void Update(){
		if( c || !transform.renderer.enabled )
		{
			return;
		}
		transform.renderer.enabled = false;//Stay false to prevent previous state from being restored
	}

	public virtual void Main()
	{
	}
}
