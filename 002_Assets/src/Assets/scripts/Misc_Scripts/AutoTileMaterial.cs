/*
 * At Awake, sets the main and normal-map texture tiling to the object's world scale times
 * ScaleToTiles; for example, a lossy scale of (4, 2) with ScaleToTiles 1 tiles the texture 4 by 2.
 */
using System;
using UnityEngine;

[Serializable]
public class AutoTileMaterial : MonoBehaviour
{
    public AutoTileMaterial()
    {
        ScaleToTiles = 1;
    }

    public virtual void Awake()
    {
        var tiling = new Vector2(transform.lossyScale.x * ScaleToTiles, transform.lossyScale.y * ScaleToTiles);
        renderer.material.SetTextureScale("_MainTex", tiling);
        renderer.material.SetTextureScale("_BumpMap", tiling);
    }

    public virtual void Main()
    {
    }

    public float ScaleToTiles;
}
