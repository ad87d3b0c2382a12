/*
 * When enabled, applies the scale field as the main texture tiling on this renderer's material.
 */
using System;
using UnityEngine;

[Serializable]
public class AutoTileLine : MonoBehaviour
{
    public AutoTileLine()
    {
        scale = new Vector2(1, 1);
    }

    public virtual void OnEnable()
    {
        renderer.material.SetTextureScale("_MainTex", scale);
    }

    public virtual void Main()
    {
    }

    public Vector2 scale;
}
