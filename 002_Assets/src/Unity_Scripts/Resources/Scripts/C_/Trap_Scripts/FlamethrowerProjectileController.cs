/*
 * This projectile moves at the velocity it is given and grows its sphere collider over its
 * lifetime. It destroys itself when that lifetime ends or when it hits something, and a hit sends
 * KillWithEffect to the object it struck. The spawner has to call FireProjectile to set the speed,
 * sizes and timing.
 */
using UnityEngine;

[System.Serializable]
[RequireComponent(typeof(SphereCollider))]
[RequireComponent(typeof(Rigidbody))]
public class FlamethrowerProjectileController : MonoBehaviour
{
	public GameObject deathEffect;
	
	//These are passed in from the projectile controller
	private float creationTime;
	private float lifeTime;
	private float startRadius;
	private float endRadius;
	
	private SphereCollider sphereCollider;
	
	public void Start ()
	{
		sphereCollider = (SphereCollider)GetComponent(typeof(SphereCollider));
	}
	
	public void FireProjectile (Vector3 projectileVector, float projectileLifeTime, float projectileStartRadius, float  projectileEndRadius)
	{
		rigidbody.velocity = projectileVector;
		lifeTime = projectileLifeTime;
		startRadius = projectileStartRadius;
		endRadius = projectileEndRadius;
		
		creationTime = Time.time;
	}
	
	/// <summary>
	/// Mathf.Lerp clamps its fraction, so with radii 0.5 to 1.0 and a lifeTime of 2.5, the radius
	/// is 0.75 at 1.25 s and stays at 1.0 after that.
	/// </summary>
	public void FixedUpdate ()
	{
		//Lerp between spawn radius and destination radius over time, updating the collider as we go
		sphereCollider.radius = Mathf.Lerp(startRadius, endRadius, (Time.time-creationTime)/lifeTime);
		
		if((Time.time-creationTime) > lifeTime)
		{	
			Destroy(gameObject);
		}
	}
	
	public void OnCollisionEnter (Collision collision)
	{
		//DIE!
		collision.gameObject.SendMessage("KillWithEffect", deathEffect, SendMessageOptions.DontRequireReceiver);
		Destroy(gameObject);
	}
}
