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
        var d = transform.lossyScale.x * ScaleToTiles;
        var vector = default(Vector2);
        var lossyScale = transform.lossyScale;
        vector = new Vector2(d, lossyScale.y * ScaleToTiles);
        renderer.material.SetTextureScale("_MainTex", vector);
        renderer.material.SetTextureScale("_BumpMap", vector);
    }

    public virtual void Main()
    {
    }

    public float ScaleToTiles;
}
