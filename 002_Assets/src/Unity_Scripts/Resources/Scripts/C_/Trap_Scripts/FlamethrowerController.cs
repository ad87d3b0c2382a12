using UnityEngine;

[System.Serializable]
public class FlamethrowerController : Controller, ITrap
{
	/// <summary>
	/// Whether the flamethrower starts out idle; inputs invert this
	/// </summary>
	public bool startAsStopped = true;
	/// <summary>
	/// This flamethrower will expand its collider over time and cease to exist after this time is up. Going out
	/// to a range of 5 units was about right with the old system.
	/// </summary>
	public float fireRange = 5.0f;
	/// <summary>
	/// Speed, refire delay and start/end sizes of each projectile
	/// </summary>
	public float projectileSpeed = 2.0f;
	public float projectileRefireDelay = 0.5f;
	public float projectileInitialSize = 0.5f;
	public float projectileFinalSize = 1.0f;
	
	/// <summary>
	/// This is where the projectile will spawn in local-space
	/// </summary>
	public Vector3 projectileInitialOffset = Vector3.zero;
	/// <summary>
	/// This is a projectile prefab with the FlamethrowerProjectileController class and supporting scripts attached
	/// </summary>
	public Transform projectile;
	
	/// <summary>
	/// These next two fields notify extra assets on the gameobject when the flamethrower starts and stops
	/// They are almost doubly redundant as you can just make all your changes on the object that this controller class is on
	/// However, with the asset store being selling static models, this was useful
	/// </summary>
	public Transform[] objectsEnabledWhileFiring;
	public Transform[] objectsEnabledWhileIdle;
	
	
	/// <summary>
	/// If the flamethrower is going to expand, scale and intensity of particle effects will be tough to effectively sim
	/// (plus, it was really slow). This particle plane just moves along as needed to stop things.
	/// </summary>
	public GameObject particlePlane;
	public LayerMask particleBounceMask;
	
	private float nextProjectileTime = 0;
	//If firing should start on start. This appears to be the opposite of startAsStopped. 
	private bool firing = true;
	
	public virtual void Start ()
	{
		InputOff();
		if(!projectile)
			Debug.LogError("FlamethrowerController requires a projectile!");
	}
	
	public virtual void Update ()
	{
		//Let's calculate our projectile's origin
		Vector3 initialPosition = transform.TransformPoint(projectileInitialOffset);
		//And then plot a vector down the barrel to do a raytrace on what it's going to hit
		RaycastHit initialHit = new RaycastHit();
		if (Physics.SphereCast(initialPosition, projectileInitialSize, transform.TransformDirection(new Vector3(0, 0, 1)), out initialHit, Mathf.Infinity, particleBounceMask.value))
		{
			foreach(ParticleSystem p in GetComponentsInChildren(typeof(ParticleSystem)))
			{
				//Move the particle plane to the collision point, appending the raytraced distance to the offset of the barrel
				particlePlane.transform.localPosition = projectileInitialOffset + (new Vector3(0, 0, 1)) * (initialHit.distance+projectileInitialSize);
			}
		}
	}
	
	public virtual void FixedUpdate ()
	{
		//If we're firing
		if(firing)
		{
			//And if it's the correct time in the firing cycle
			if(nextProjectileTime < Time.time)
			{
				//Set defaults for the next time
				nextProjectileTime = Time.time+projectileRefireDelay;
				
				//Now calculate the varous values for the projectile
				Vector3 initialPosition = transform.TransformPoint(projectileInitialOffset);
				Vector3 projectileVector = transform.TransformDirection(new Vector3(0, 0, 1)) * projectileSpeed;
				float projectileLifeTime = fireRange / projectileSpeed;
				
				//Then spawn it, assigning to a temp variable for future actions
				Transform newProjectile = (Transform)Instantiate(projectile, initialPosition, Quaternion.identity);
				FlamethrowerProjectileController newProjectileController = (FlamethrowerProjectileController)newProjectile.GetComponent(typeof(FlamethrowerProjectileController));
				newProjectile.transform.parent = this.transform;
				//No controller? No bueno
				if(!newProjectileController)
					Debug.LogError("FlamethrowerController requires that projectile have a FlameThrowerProjectileController");
				//Go forth!
				else
					newProjectileController.FireProjectile(projectileVector, projectileLifeTime, projectileInitialSize, projectileFinalSize);
			}
		}
	}
	
	public virtual void InputOn()
	{
		firing = startAsStopped;
		UpdateEffects();
	}

	public virtual void InputOff()
	{
		firing = !startAsStopped;
		UpdateEffects();
	}

	public virtual void UpdateEffects()
	{
		if(firing)
		{
			
			foreach(Transform t in objectsEnabledWhileFiring)
			{
				t.SendMessage("InputOn", SendMessageOptions.DontRequireReceiver);
			}
			
			
			foreach(Transform t in objectsEnabledWhileIdle)
			{
				t.SendMessage("InputOff", SendMessageOptions.DontRequireReceiver);
			}
		}
		else
		{
			foreach(Transform t in objectsEnabledWhileFiring)
			{
				t.SendMessage("InputOff", SendMessageOptions.DontRequireReceiver);
			}
			
			
			foreach(Transform t in objectsEnabledWhileIdle)
			{
				t.SendMessage("InputOn", SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
