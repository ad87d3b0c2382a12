using System;
using System.Collections;

using UnityEngine;

[System.Serializable]
public class ExplosiveController : MonoBehaviour 
{
	//Variables require to tell the object what it is and what behaviors are relevant
	public Transform explosionEffect;
	//How large is the radius of the explosion?	
	public float explosionRadius = 5.0f;
	//What is the force of the explosion
	public float explosionImpulse = 100;
	
	public float expansionScale = 1.2f;
	public float expansionTime = 0.5f;

	// Use this for initialization
	public void Start () 
	{
			
	}
	
	// Update is called once per frame
	public void Update () 
	{
	}
	
	bool burning = false;
	public IEnumerator Burn() {
		if (burning) yield break;
		burning = true;
		yield return StartCoroutine(PreExplosion());
		
		//Yes, sir, the barrel is going to blow!  Await final instructions.
	   int i = 0;
	   Collider[] hitColliders = Physics.OverlapSphere(transform.position, explosionRadius);
		
		//Check'em right and left
		while (i < hitColliders.Length)
		{
			hitColliders[i].SendMessage("Burn", SendMessageOptions.DontRequireReceiver);
			
			if (hitColliders[i].rigidbody) {
				hitColliders[i].rigidbody.AddExplosionForce(explosionImpulse, transform.position, explosionRadius, 0, ForceMode.Impulse);
			}
			i++;
		}

		//Who can forget the iconic explosion effect
	    Instantiate(explosionEffect, transform.position, transform.rotation);
		
		//Magic Camera Shake
		Camera.main.SendMessage("Shake", ShakeStyle.Omni);
		
		//Accept the gratitude of thousands, then banish yourself from the scene never to return
		Destroy(gameObject);

		yield break;
	}
	
	IEnumerator PreExplosion() {
		float startTime = Time.time;
		float targetScale = expansionScale * expansionScale;
		while (Time.time < (startTime + expansionTime)) {
			float ratio = ((Time.time - startTime) / expansionTime);
			float scale = Mathf.Lerp(1.0f, targetScale, ratio);
			scale = Mathf.Sqrt(scale);
			transform.localScale = new Vector3 (scale, scale, scale);
			yield return null;
		}
	}
}
