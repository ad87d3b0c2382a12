/*
 * Runs a knight's death, corpse and respawn sequence. Every kill entry point reaches DeathActions
 * through OnDeath, either directly or by way of OnDeathLeaveBody, which first spawns a posed
 * corpse. The shared dying flag makes further kills during the same death do nothing. DeathActions
 * reports the death position to a server, plays a death sound, throws the weapon parts out as
 * physics bodies and hides the live knight through DeathVarsSwitch(false). OnDeath then waits on
 * canRespawn, which HoldRespawn and AllowRespawn toggle, before the controller spawns again.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
[AddComponentMenu("Scripts/Character Scripts/Knight Deaths")]
public class KnightDeaths : MonoBehaviour
{
    public virtual void Awake()
    {
        // The weapon is unparented while the renderer lookups run so that its renderers stay out
        // of mesh and childRenderers, and it is then put back under its old parent;
        // DeathVarsSwitch hides the weapon separately.
        weapon = Util.FindChildRecursive(transform, "KnightWeaponDummy");
        Transform weaponParent = weapon ? weapon.parent : null;
        if (weapon)
        {
            weapon.parent = null;
        }

        mesh = (SkinnedMeshRenderer)GetComponentInChildren(typeof(SkinnedMeshRenderer));
        childRenderers = GetComponentsInChildren(typeof(Renderer));
        sound = SoundUtilities.GetInstance();
        controller = (HumanoidController)GetComponent(typeof(HumanoidController));
        if (weapon)
        {
            weapon.parent = weaponParent;
        }
    }

    public virtual void PlayDeathSound()
    {
        // Falls back to the male sound when the controller has no knight parts; the clip stays on
        // audio.clip, and OnDeathPermanent waits for its length.
        var isMale = true;
        var knightComponents = controller.GetKnightParts();
        if (knightComponents != null)
        {
            isMale = knightComponents.GetIsMale();
        }

        audio.clip = SoundUtilities.GetDeathSound(isMale);
        audio.PlayOneShot(audio.clip);
    }

    public virtual System.Collections.IEnumerator SendDeathInformation()
    {
        string url = null;
        // In debug mode only the level name is sent; otherwise the level index, position and
        // playthrough id are appended, e.g. level 3 at (12.5, 4) gives
        // "levelDeathLocation.php?level=3&deathx=12.5&deathy=4&id=" followed by the id.
        if (Util.InDebugMode())
        {
            url = Util.GetURL(RuntimeServices.op_Addition("developmentDeath.php?level=", Application.loadedLevelName));
        }
        else
        {
            url = Util.GetURL(
                RuntimeServices.op_Addition(
                    RuntimeServices.op_Addition(
                        RuntimeServices.op_Addition(
                            RuntimeServices.op_Addition(
                                RuntimeServices.op_Addition(
                                    RuntimeServices.op_Addition(
                                        RuntimeServices.op_Addition(
                                            "levelDeathLocation.php?level=",
                                            Application.loadedLevel
                                            ),
                                        "&deathx="
                                        ),
                                    transform.position.x
                                    ),
                                "&deathy="
                                ),
                            transform.position.y
                            ),
                        "&id="
                        ),
                    MainController.playthroughId
                    )
                );
        }

        var www = new WWW(url);
        // The response is never read; yielding only keeps the coroutine alive until the request
        // ends.
        yield return www;
    }

    /// <summary>
    /// True restores the live knight and false hides it: dying becomes the opposite of input, all
    /// cached child renderers, the skinned mesh, activeColliders and the weapon's first
    /// MeshRenderer follow input, and the rigidbody goes kinematic while dead. Calling it with
    /// false is what marks the knight as dying.
    /// </summary>
    public virtual void DeathVarsSwitch(bool input)
    {
        dying = !input;
        controller.SetDeathState(!input);
        System.Collections.IEnumerator enumerator;
        enumerator = childRenderers.GetEnumerator();
        while (enumerator.MoveNext())
        {
            var child = (Renderer)enumerator.Current;
            child.enabled = input;
        }

        if (rigidbody)
        {
            rigidbody.isKinematic = !input;
        }

        mesh.enabled = input;
        controller.SetControllable(input);
        enumerator = activeColliders.GetEnumerator();
        while (enumerator.MoveNext())
        {
            Collider collider = (Collider)enumerator.Current;
            collider.enabled = input;
        }

        if (!weapon)
        {
            return;
        }

        var meshRenderer = (MeshRenderer)weapon.GetComponentInChildren(typeof(MeshRenderer));
        if (meshRenderer)
        {
            meshRenderer.enabled = input;
        }
    }

    public virtual System.Collections.IEnumerator DropWeapon(
        float dropVelocity, float dropSpin, float timeToDrop
    )
    {
        // Each part still under the dummy is revealed and detached at once; after timeToDrop
        // seconds it gets a light rigidbody, its collider and a random push, and it is destroyed
        // 30 seconds later.
        var weaponDummy = Util.FindChildRecursive(transform, "KnightWeaponDummy");
        var enumerator = UnityRuntimeServices.GetEnumerator(new UnityScript.Lang.Array(weaponDummy));
        while (enumerator.MoveNext())
        {
            var weaponPart = (Transform)enumerator.Current;
            UnityRuntimeServices.Update(enumerator, weaponPart);
            if (weaponPart.parent != weaponDummy)
            {
                continue; // another drop of this death has taken it
            }

            weaponPart.renderer.enabled = true;
            weaponPart.parent = null;
            yield return new WaitForSeconds(timeToDrop);
            var weaponBody = (Rigidbody)weaponPart.gameObject.AddComponent("Rigidbody");
            weaponBody.mass = .1f;
            weaponBody.angularDrag = 0;
            weaponBody.maxAngularVelocity = 40;
            weaponPart.collider.enabled = true;
            // The push is a random vector up to dropVelocity long plus dropVelocity upward, so
            // with the default of 10 the upward speed lies between 0 and 20.
            weaponBody.AddForce(
                UnityEngine.Random.insideUnitSphere *
                dropVelocity +
                new Vector3(0, dropVelocity, 0), ForceMode.VelocityChange);
            // The spin vector is up to dropSpin long, but maxAngularVelocity caps it at 40 radians
            // per second, so the default of 360 is clipped unless the random vector is shorter
            // than about 0.11.
            weaponBody.AddTorque(
                UnityEngine.Random.insideUnitSphere * dropSpin, ForceMode.VelocityChange);
            Destroy(weaponPart.gameObject, 30);
        }
    }

    public virtual void DropWeapon()
    {
        StartCoroutine(DropWeapon(weaponDropVelocity, weaponDropSpin, 0));
    }

    /// <summary>
    /// Packs velocity, spin and delay into x, y and z so that a single Vector3 argument carries all
    /// three.
    /// </summary>
    public virtual void DropWeapon(Vector3 val)
    {
        StartCoroutine(DropWeapon(val.x, val.y, val.z));
    }

    /// <summary>
    /// Checks canRespawn once per frame, so after Eat the knight stays dead until AllowRespawn is
    /// called.
    /// </summary>
    public virtual System.Collections.IEnumerator OnDeath()
    {
        DeathActions();
        while (!canRespawn)
        {
            yield return null;
        }

        controller.Spawn();
    }

    /// <summary>
    /// After the letterbox starts, waits out the death clip and then destroys the knight without
    /// respawning.
    /// </summary>
    public virtual System.Collections.IEnumerator OnDeathPermanent()
    {
        DeathActions();
        MainController.LetterBoxIn();
        yield return new WaitForSeconds(audio.clip.length);
        Destroy(gameObject);
    }

    /// <summary>
    /// Respawns after a fixed delay, whatever canRespawn is.
    /// </summary>
    public virtual System.Collections.IEnumerator OnDeathHoldRespawn(float timeToWait)
    {
        DeathActions();
        yield return new WaitForSeconds(timeToWait);
        controller.Spawn();
    }

    /// <summary>
    /// The dying check makes this run once per death, until DeathVarsSwitch(true) clears the flag.
    /// A widget death skips the sound once and resets its flag, and only deaths of an object tagged
    /// Player are counted.
    /// </summary>
    public virtual void DeathActions()
    {
        if (dying)
        {
            return;
        }

        StartCoroutine(SendDeathInformation());
        dying = true;
        if (!deathByWidget)
        {
            PlayDeathSound();
        }
        else
        {
            deathByWidget = false;
        }

        controller.TurnOffFootSteps();
        controller.UnGrab();
        if (CompareTag("Player"))
        {
            MainController.AddDeath();
        }

        DropWeapon();
        DeathVarsSwitch(false);
    }

    /// <summary>
    /// Returns null if the knight is already dying. When a body prefab is set, it spawns a corpse
    /// at the biped, clears the weapon prefab on the knight parts before
    /// KnightSwapping.GetNextKnight applies them, and copies the pose. StartCoroutine runs OnDeath
    /// up to its first yield, so dying is set before this returns.
    /// </summary>
    public virtual Transform OnDeathLeaveBody()
    {
        Transform result;
        if (dying)
        {
            result = null;
        }
        else
        {
            Transform corpse = null;
            if (body)
            {
                corpse = (Transform)Instantiate(
                    body,
                    transform.Find("KnightBiped").position,
                    Quaternion.identity);
                var knightComponents = controller.GetKnightParts();
                knightComponents.SetWeaponPrefab(null);
                KnightSwapping.GetNextKnight(corpse.transform, knightComponents);
                CopyTransformsRecurse(transform.Find("KnightBiped"), corpse.Find("KnightBiped"));
            }

            StartCoroutine(OnDeath());
            result = corpse;
        }

        return result;
    }

    public virtual void Dismember()
    {
        var corpse = OnDeathLeaveBody();
        if (corpse)
        {
            corpse.BroadcastMessage("Dismember", SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Copies the world pose depth-first and matches children by name at each level; dst children
    /// with no same-named src child keep their own pose, and velocity is copied only where both
    /// have a rigidbody.
    /// </summary>
    public virtual void CopyTransformsRecurse(
        Transform src,
        Transform dst
    )
    {
        dst.position = src.position;
        dst.rotation = src.rotation;
        if (dst.rigidbody && src.rigidbody)
        {
            dst.rigidbody.velocity = src.rigidbody.velocity;
        }

        System.Collections.IEnumerator enumerator;
        enumerator = dst.GetEnumerator();
        while (enumerator.MoveNext())
        {
            var dstChild = (Transform)enumerator.Current;
            UnityRuntimeServices.Update(enumerator, dstChild);
            var srcChild = src.Find(dstChild.name);
            if (srcChild)
            {
                CopyTransformsRecurse(srcChild, dstChild);
            }
        }
    }

    public virtual void KillAndFreeze()
    {
        if (dying)
        {
            return;
        }

        var corpse = OnDeathLeaveBody();
        var corpseController = corpse ? (CorpseController)corpse.GetComponent(typeof(CorpseController)) : null;
        if (corpseController)
        {
            corpseController.SendMessage("Freeze", SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Returns the new corpse, or null when the knight is already dying or no body prefab is set.
    /// </summary>
    public virtual Transform AttachBody(Transform obj)
    {
        Transform result;
        if (dying)
        {
            result = null;
        }
        else
        {
            var corpse = OnDeathLeaveBody();
            var corpseController = corpse ? (CorpseController)corpse.GetComponent(typeof(CorpseController)) : null;
            if (corpseController)
            {
                corpseController.AttachBody(obj);
            }

            result = corpse;
        }

        return result;
    }

    public virtual void Burn()
    {
        if (dying)
        {
            return;
        }

        // This delayed drop detaches the parts before the death starts, so the default drop inside
        // DeathActions skips them.
        StartCoroutine(DropWeapon(0, 0, .7f));
        var corpse = OnDeathLeaveBody();
        if (corpse)
        {
            corpse.SendMessage("Burn", SendMessageOptions.DontRequireReceiver);
        }
    }

    public virtual void KillWithEffect(GameObject effect)
    {
        if (dying)
        {
            return;
        }

        // The effect prefab's DeathEffect sets the weapon drop, and the corpse is put under a new
        // instance of the effect so that it moves with it.
        var deathEffect = (DeathEffect)effect.GetComponent(typeof(DeathEffect));
        StartCoroutine(DropWeapon(deathEffect.dropVelocity, deathEffect.dropSpin, deathEffect.timeToDrop));
        var corpse = OnDeathLeaveBody();
        if (!corpse)
        {
            return;
        }

        var effectInstance = (GameObject)Instantiate(effect, corpse.position, Quaternion.identity);
        corpse.parent = effectInstance.transform;
    }

    /// <summary>
    /// Dies without a corpse; the live knight is only hidden until it respawns.
    /// </summary>
    public virtual void Crush()
    {
        if (dying)
        {
            return;
        }

        StartCoroutine(OnDeath());
    }

    /// <summary>
    /// Blocks respawn first so that OnDeath waits for AllowRespawn; unlike the other kills, this
    /// clears canRespawn even when the knight is already dying.
    /// </summary>
    public virtual void Eat()
    {
        HoldRespawn();
        StartCoroutine(OnDeath());
    }

    public virtual void HoldRespawn()
    {
        canRespawn = false;
    }

    public virtual void AllowRespawn()
    {
        canRespawn = true;
    }

    /// <summary>
    /// Makes the next DeathActions skip the death sound.
    /// </summary>
    public virtual void EatenByWidget()
    {
        deathByWidget = true;
    }

    public virtual bool GetRespawnAllowed()
    {
        return canRespawn;
    }

    public virtual bool IsDying()
    {
        return dying;
    }

    public virtual void Main()
    {
    }

    private HumanoidController controller;

    private SoundUtilities sound;

    private bool dying;

    private bool deathByWidget;

    private object[]  childRenderers;

    private Transform weapon;

    private SkinnedMeshRenderer mesh;

    /// <summary>
    /// Starts true, so ordinary deaths respawn on the next frame.
    /// </summary>
    private bool canRespawn = true;

    public float weaponDropVelocity = 10f;

    public float weaponDropSpin = 360f;

    public Collider[] activeColliders;

    /// <summary>
    /// Corpse prefab; when it is unset, kills leave no corpse.
    /// </summary>
    public Transform body;
}
