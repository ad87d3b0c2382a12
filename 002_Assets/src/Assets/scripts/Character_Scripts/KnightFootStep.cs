using UnityEngine;

[System.Serializable]
public class KnightFootStep : MonoBehaviour
{
	public virtual void EnableFootSteps()
	{
		enabled = true;
	}
	
	public virtual void DisableFootSteps()
	{
		enabled = false;
	}
	
	//the foot's trigger touching a surface plays that surface's step sound (triggers reach disabled scripts too)
	public virtual void OnTriggerEnter(Collider hit)
	{
		if (!enabled)
			return;
		CollisionSoundEffect surface = hit.GetComponent(typeof(CollisionSoundEffect)) as CollisionSoundEffect;
		AudioSource source = audio ? audio : transform.root.audio;		//the foot's own source, else the knight's
		if (surface && source)
			source.PlayOneShot(surface.GetCollisionSound(), surface.volumeModifier);
	}
}
