/*
 * Holds one knight skin: four skinned mesh parts and a weapon prefab, loaded from Resources by
 * name in the constructor, plus a name and a gender flag set later through setters. LoadPart
 * searches the children of a skin model for each part, and LoadWeapon loads the weapon prefab and
 * warns when it is missing.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class KnightComponents
{
    public KnightComponents(
        string head,
        string arms,
        string body,
        string legs,
        string weapon
    )
    {
        this.head = LoadPart(head, "head");
        this.arms = LoadPart(arms, "arms");
        this.body = LoadPart(body, "body");
        this.legs = LoadPart(legs, "legs");
        this.weapon = LoadWeapon(weapon);
    }

    /// <summary>
    /// Loads KnightSkins/&lt;modelName&gt; and returns the first direct child whose
    /// SkinnedMeshRenderer name contains partName, ignoring case, so "head" matches a child named
    /// "Knight_Head"; returns null when no child matches.
    /// </summary>
    public virtual SkinnedMeshRenderer LoadPart(string modelName, string partName)
    {
        modelName = RuntimeServices.op_Addition("KnightSkins/", modelName);
        var model = (GameObject)Resources.Load(modelName, typeof(GameObject));
        for (var i = 0; i < model.transform.childCount; i++)
        {
            var child = model.transform.GetChild(i);
            var skinnedMesh = (SkinnedMeshRenderer)child.GetComponent(typeof(SkinnedMeshRenderer));
            if (skinnedMesh == null)
            {
                continue;
            }

            if (skinnedMesh.name.ToLower().Contains(partName.ToLower()))
            {
                return skinnedMesh;
            }
        }

        return null;
    }

    public virtual GameObject LoadWeapon(string weaponName)
    {
        var weaponPrefab = (GameObject)Resources.Load(
            RuntimeServices.op_Addition(
                "Weapons/",
                weaponName),
            typeof(GameObject));
        // A missing prefab is only logged, and null is still returned and stored.
        if (weaponPrefab == null)
        {
            Debug.LogWarning(
                RuntimeServices.op_Addition(
                    RuntimeServices.op_Addition(
                        "Weapon name \"",
                        weaponName),
                    "\" is invalid.")
            );
        }

        return weaponPrefab;
    }

    public virtual void SetName(string input)
    {
        name = input;
    }

    public virtual void SetIsMale(bool isMale)
    {
        this.isMale = isMale;
    }

    public virtual string GetName()
    {
        return name;
    }

    public virtual bool GetIsMale()
    {
        return isMale;
    }

    public virtual SkinnedMeshRenderer GetHead()
    {
        return head;
    }

    public virtual SkinnedMeshRenderer GetArms()
    {
        return arms;
    }

    public virtual SkinnedMeshRenderer GetBody()
    {
        return body;
    }

    public virtual SkinnedMeshRenderer GetLegs()
    {
        return legs;
    }

    public virtual GameObject GetWeaponPrefab()
    {
        return weapon;
    }

    public virtual void SetWeaponPrefab(GameObject obj)
    {
        weapon = obj;
    }

    private SkinnedMeshRenderer head;

    private SkinnedMeshRenderer arms;

    private SkinnedMeshRenderer body;

    private SkinnedMeshRenderer legs;

    private GameObject weapon;

    private string name;

    /// <summary>
    /// Stays false until SetIsMale is called.
    /// </summary>
    private bool isMale;
}
