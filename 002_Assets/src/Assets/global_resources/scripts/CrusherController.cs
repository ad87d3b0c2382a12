/*
 * A physics trap that pushes its rigidbody along one axis, stops it at a set distance or when its
 * leading face touches something, kills grounded knights caught there, and pulls it back to where
 * it started. While running, FixedUpdate starts a crush coroutine every timeBetweenCrushes seconds
 * and starts Reload once colliding is set. The reload flag stops a second Reload from starting.
 * The collision callbacks set or clear colliding, which ends the crush loop and triggers the
 * return.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Scripts/Trap Scripts/Crusher Controller")]
[RequireComponent(typeof(Rigidbody))]
[System.Serializable]
public class CrusherController : Controller, ITrap
{
    public enum CrusherDirection {Down, Up, Left, Right}
    Rigidbody rb;
    bool reload=false, colliding;

    [SerializeField] bool startRunning = false;
    [SerializeField] CrusherDirection dir = CrusherDirection.Down;
    [SerializeField] float maxDistance;
    [SerializeField] float timeBetweenCrushes = 5;
    [SerializeField] GameObject crushEffect;

    Vector3 startLocation;
    /// <summary>
    /// The order matches CrusherDirection, so (int)dir picks the push vector.
    /// </summary>
    Vector3[] dirArray = new Vector3[4];
    float lastCrushTime;

    public virtual void Awake() 
    {
        dirArray[0] = Vector3.down;
        dirArray[1] = Vector3.up;
        dirArray[2] = Vector3.left;
        dirArray[3] = Vector3.right;


        rb = rigidbody;
        startLocation = rb.position;
        Vector3 scale = transform.localScale;
        rb.mass = 5;
        // The default range is the scale projected onto the push axis. For example, scale (2,4,1)
        // pushing Down gives 4.
        if (maxDistance == 0) maxDistance = Vector3.Magnitude(Vector3.Project(scale, dirArray[(int)dir]));

        // Index 0 is the x component: horizontal crushers freeze Y and vertical ones freeze X, so
        // the body slides only along its axis.
        if (dirArray[(int)dir][0] != 0) rb.constraints = RigidbodyConstraints.FreezePositionY | rb.constraints;
        else if(dirArray[(int)dir][1] != 0) rb.constraints = RigidbodyConstraints.FreezePositionX | rb.constraints;

        if(startRunning) StartCoroutine(StartCrush());
	}

    public virtual IEnumerator StartCrush()
    {
        while (!colliding)
        {
            Crush();
            yield return new WaitForFixedUpdate();
        }
    }

    public virtual void Crush()
    {
        // The force is scaled by mass, so the acceleration stays at 100 whatever the mass.
        rb.AddForce(dirArray[(int)dir] * 100 * rb.mass);
    }

    public virtual IEnumerator Reload()
    {
        reload = true;
        // Loops each physics step until Util.VectorsAreSame matches the position with
        // startLocation, then zeroes the leftover velocity.
        while (!Util.VectorsAreSame(rb.position, startLocation,.9999f))
        {
            ReturnToStart();
            yield return new WaitForFixedUpdate();
        }
        rb.velocity = Vector3.zero;
        reload = false;
    }

    public virtual void ReturnToStart()
    {
        colliding = false;
        Vector3 dir = startLocation - rb.position; //dir is direction from rb to start

        // The target speed grows with distance and is capped at 25. For example, 4 units away
        // gives 10.
        Vector3 speed = Vector3.ClampMagnitude(2.5f * dir, 25);

        Vector3 deltaV = speed - rb.velocity;

        Vector3 force = Vector3.ClampMagnitude(rb.mass * 5 * deltaV, 40);

        rb.AddForce(force * rb.mass);
    }

    public virtual void FixedUpdate()
    {
        if(!startRunning)
        {
            if(colliding && !reload) StartCoroutine(Reload());
        }
        else
        {
            if (Vector3.Distance(startLocation, rb.position) >= maxDistance)
            {
                rb.velocity = Vector3.zero;
                colliding = true;
            }
            // lastCrushTime starts at 0, so the first crush starts timeBetweenCrushes seconds
            // after level load.
            if (lastCrushTime + timeBetweenCrushes <= Time.timeSinceLevelLoad)
            {
                lastCrushTime = Time.timeSinceLevelLoad;
                StartCoroutine(StartCrush());
            }
            if (colliding && !reload) StartCoroutine(Reload());
        }
    }


    public virtual void OnCollisionEnter(Collision hit)
    {
        foreach (ContactPoint point in hit.contacts)
        {
            // A contact normal opposite the push direction means the leading face was hit.
            if (Util.VectorsAreSame(point.normal, Vector3.zero-dirArray[(int)dir], .999f))
            {
                rb.velocity = Vector3.zero;
                colliding = true;

                KnightController kc = (KnightController)hit.transform.GetComponent(typeof(KnightController));
                if (kc == null) continue;

                // An airborne knight clears colliding so the crusher keeps moving. A grounded
                // knight is killed and the crush restarts.
                if (!kc.IsGrounded()) colliding = false;
                else
                {
                    colliding = false;
                    hit.gameObject.SendMessage("KillWithEffect", crushEffect, SendMessageOptions.DontRequireReceiver);
                    StartCoroutine(StartCrush());
                    break;
                }
            }
        }
    }

    public virtual void OnCollisionStay(Collision hit)
    {
        if (!Util.IsKnightOrCorpse(hit.transform)) return;
    
        KnightController kc = (KnightController)hit.transform.GetComponent(typeof(KnightController));
        if (kc != null && !kc.IsGrounded()) return;

        foreach (ContactPoint point in hit.contacts)
        {
            if (Util.VectorsAreSame(point.normal, Vector3.zero-dirArray[(int)dir], .999f))
                hit.gameObject.SendMessage("KillWithEffect", crushEffect, SendMessageOptions.DontRequireReceiver);
        }
    }

    public virtual void OnCollisionExit(Collision hit)
    {
        colliding = false;
    }

    #region Input
    public virtual void InputOn()
    {
        // InputOn and InputOff both toggle startRunning rather than set it.
        startRunning = !startRunning;
    }

    public virtual void InputOff()
    {
        startRunning = !startRunning;
    }
    #endregion
}
