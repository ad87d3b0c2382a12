/*
 * Scrolls the renderer's main texture at a constant rate per second.
 */
using UnityEngine;

[System.Serializable]
public class ScrollMaterial : MonoBehaviour
{
	public Vector2 offsetPerSecond;
	private Material material;
	private Vector2 currentOffset;

	public ScrollMaterial()
	{
		offsetPerSecond = new Vector2(0, 0);
	}
	
	public virtual void Update()
	{
		if (!renderer) return;
		// The material is fetched once and cached. The offset keeps adding up without any wrap.
		if (!material) material = renderer.material;
		if (!material) return;
		
		currentOffset += offsetPerSecond * Time.deltaTime;
		material.mainTextureOffset = currentOffset;
	}
}
