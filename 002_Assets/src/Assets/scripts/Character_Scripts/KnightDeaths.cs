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
        weapon = Util.FindChildRecursive(transform, "KnightWeaponDummy");
        Transform transform2 = weapon ? weapon.parent : null;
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
            weapon.parent = transform2;
        }
    }

    public virtual void PlayDeathSound()
    {
        var flag = true;
        var knightComponents = controller.GetKnightParts();
        if (knightComponents != null)
        {
            flag = knightComponents.GetIsMale();
        }

        audio.clip = SoundUtilities.GetDeathSound(flag);
        audio.PlayOneShot(audio.clip);
    }

    public virtual System.Collections.IEnumerator SendDeathInformation()
    {
        string url = null;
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
        yield return www;
    }

    public virtual void DeathVarsSwitch(bool input)
    {
        dying = !input;
        controller.SetDeathState(!input);
        System.Collections.IEnumerator enumerator;
        enumerator = childRenderers.GetEnumerator();
        while (enumerator.MoveNext())
        {
            var obj = enumerator.Current;
            var child = (Renderer)obj;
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
        var weaponDummy = Util.FindChildRecursive(transform, "KnightWeaponDummy");
        var enumerator = UnityRuntimeServices.GetEnumerator(new UnityScript.Lang.Array(weaponDummy));
        while (enumerator.MoveNext())
        {
            var transform2 = (Transform)enumerator.Current;
            UnityRuntimeServices.Update(enumerator, transform2);
            var weaponPart = transform2;
            if (weaponPart.parent != weaponDummy)
            {
                continue; // another drop of this death has taken it
            }

            weaponPart.renderer.enabled = true;
            weaponPart.transform.parent = null;
            yield return new WaitForSeconds(timeToDrop);
            var body = (Rigidbody)weaponPart.gameObject.AddComponent("Rigidbody");
            body.mass = .1f;
            body.angularDrag = 0;
            body.maxAngularVelocity = 40;
            weaponPart.collider.enabled = true;
            body.AddForce(
                UnityEngine.Random.insideUnitSphere *
                dropVelocity +
                new Vector3(0, dropVelocity, 0), ForceMode.VelocityChange);
            body.AddTorque(
                UnityEngine.Random.insideUnitSphere * dropSpin, ForceMode.VelocityChange);
            Destroy(weaponPart.gameObject, 30);
        }
    }

    public virtual void DropWeapon()
    {
        StartCoroutine(DropWeapon(weaponDropVelocity, weaponDropSpin, 0));
    }

    public virtual void DropWeapon(Vector3 val)
    {
        StartCoroutine(DropWeapon(val.x, val.y, val.z));
    }

    public virtual System.Collections.IEnumerator OnDeath()
    {
        DeathActions();
        while (!canRespawn)
        {
            yield return null;
        }

        controller.Spawn();
    }

    public virtual System.Collections.IEnumerator OnDeathPermanent()
    {
        DeathActions();
        MainController.LetterBoxIn();
        yield return new WaitForSeconds(audio.clip.length);
        Destroy(gameObject);
    }

    public virtual System.Collections.IEnumerator OnDeathHoldRespawn(float timeToWait)
    {
        DeathActions();
        yield return new WaitForSeconds(timeToWait);
        controller.Spawn();
    }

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

    public virtual Transform OnDeathLeaveBody()
    {
        Transform result;
        if (dying)
        {
            result = null;
        }
        else
        {
            var position = transform.position;
            var identity = Quaternion.identity;
            Transform corpse = null;
            if (body)
            {
                corpse = (Transform)Instantiate(
                    body,
                    transform.Find("KnightBiped").position,
                    identity);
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
        var transform = OnDeathLeaveBody();
        if (transform)
        {
            transform.BroadcastMessage("Dismember", SendMessageOptions.DontRequireReceiver);
        }
    }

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
            var obj = enumerator.Current;
            var transform2 = (Transform)obj;
            UnityRuntimeServices.Update(enumerator, obj);
            var transform3 = src.Find(transform2.name);
            if (transform3)
            {
                CopyTransformsRecurse(transform3, transform2);
            }
        }
    }

    public virtual void KillAndFreeze()
    {
        if (dying)
        {
            return;
        }

        var transform = OnDeathLeaveBody();
        var corpseController = transform ? (CorpseController)transform.GetComponent(typeof(CorpseController)) : null;
        if (corpseController)
        {
            corpseController.SendMessage("Freeze", SendMessageOptions.DontRequireReceiver);
        }
    }

    public virtual Transform AttachBody(Transform obj)
    {
        Transform result;
        if (dying)
        {
            result = null;
        }
        else
        {
            var transform = OnDeathLeaveBody();
            var corpseController = transform ? (CorpseController)transform.GetComponent(typeof(CorpseController)) : null;
            if (corpseController)
            {
                corpseController.AttachBody(obj);
            }

            result = transform;
        }

        return result;
    }

    public virtual void Burn()
    {
        if (dying)
        {
            return;
        }

        StartCoroutine(DropWeapon(0, 0, .7f));
        var transform = OnDeathLeaveBody();
        if (transform)
        {
            transform.SendMessage("Burn", SendMessageOptions.DontRequireReceiver);
        }
    }

    public virtual void KillWithEffect(GameObject effect)
    {
        if (dying)
        {
            return;
        }

        var deathEffect = (DeathEffect)effect.GetComponent(typeof(DeathEffect));
        StartCoroutine(DropWeapon(deathEffect.dropVelocity, deathEffect.dropSpin, deathEffect.timeToDrop));
        var transform = OnDeathLeaveBody();
        if (!transform)
        {
            return;
        }

        var gameObject = (GameObject)Instantiate(effect, transform.transform.position, Quaternion.identity);
        transform.transform.parent = gameObject.transform;
    }

    public virtual void Crush()
    {
        if (dying)
        {
            return;
        }

        StartCoroutine(OnDeath());
    }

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

    private bool canRespawn = true;

    public float weaponDropVelocity = 10f;

    public float weaponDropSpin = 360f;

    public Collider[] activeColliders;

    public Transform body;
}
