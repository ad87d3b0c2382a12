/*
 * Chooses a collision sound for a surface from its material type. GetCollisionSound returns a
 * stone or wood step sound from SoundUtilities, and SetCollisionSound loads a random stone step
 * clip into audioClip.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class CollisionSoundEffect : MonoBehaviour
{
    public CollisionSoundEffect()
    {
        volumeModifier = 1f;
    }

    public virtual void SetCollisionSound()
    {
        if (materialType == MaterialType.STONE)
        {
            // Integer Range excludes its maximum, so variant is 1, 2 or 3; other material types
            // leave audioClip unchanged.
            var variant = UnityEngine.Random.Range(1, 4);
            var path = RuntimeServices.op_Addition("stone_step", variant);
            audioClip = Resources.Load(path) as AudioClip;
        }
    }

    public virtual AudioClip GetCollisionSound()
    {
        // Any material type other than wood falls back to the stone sound.
        return materialType switch
        {
            MaterialType.STONE => SoundUtilities.GetStoneStepSound(),
            MaterialType.WOOD => SoundUtilities.GetWoodStepSound(),
            _ => SoundUtilities.GetStoneStepSound()
        };
    }

    public virtual void Awake()
    {
        sound = SoundUtilities.GetInstance();
    }

    public virtual void Main()
    {
    }

    public AudioClip audioClip;

    public float volumeModifier;

    public MaterialType materialType;

    private SoundUtilities sound;
}
