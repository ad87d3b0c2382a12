using UnityEngine;

[System.Serializable]
[AddComponentMenu("Scripts/Object Scripts/Fireball Controller")]

public class FireballController : MonoBehaviour
{
	public Transform impactEffect;
	public float impactRadius = 1.0f;
	private Vector3 target;
	
	public void SetTarget(Transform newTarget)
	{
		if(newTarget){target = newTarget.position + new Vector3(0,0.8f,0);}
		else{Destroy(gameObject);}
	}
	
	public System.Collections.IEnumerator Launch()
	{
		Vector3 direction = (target - transform.position);
		direction.Normalize();
		while(true)
		{
			transform.Translate(direction * 20 * Time.deltaTime, Space.World);
			yield return null;
		}
	}

	public void OnTriggerEnter (Collider hit)
	{
		if(hit.isTrigger)
			return;
			
		Collider[] hitColliders = Physics.OverlapSphere(transform.position, impactRadius);
		
		//Check'em right and left
		var i = 0;
		while (i < hitColliders.Length) {
			//Find me all your colliders and smother them with love
			hitColliders[i].SendMessageUpwards("Burn", SendMessageOptions.DontRequireReceiver);

			
			//Actually, I said I'd stop you at "i"    
			i++;
		}

		
		foreach (Transform t in transform)
		{
			//Sever Psychic Link
			if(t.particleEmitter)
				t.particleEmitter.emit = false;
		}
		
		
		//Seperate children from parent (and thus projectile)
		transform.DetachChildren();

		if (impactEffect)
			Instantiate(impactEffect, transform.position, transform.rotation);
		Destroy(gameObject);
	}
}
