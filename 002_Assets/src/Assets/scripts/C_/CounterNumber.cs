/*
 * Shows one digit by moving the material's texture offset to that digit's cell in a 4x4 atlas.
 */
using UnityEngine;

[System.Serializable]
public class CounterNumber : MonoBehaviour
{
	public CounterNumber() {}
	
	[System.NonSerialized]
	private static Vector2[] texCoord = new Vector2[] {
		new Vector2(0.25f, 0.25f),
		new Vector2(0, 0.75f),
		new Vector2(0.25f, 0.75f),
		new Vector2(0.5f, 0.75f),
		new Vector2(0.75f, 0.75f),
		new Vector2(0, 0.5f),
		new Vector2(0.25f, 0.5f),
		new Vector2(0.5f, 0.5f),
		new Vector2(0.75f, 0.5f),
		new Vector2(0, 0.25f),
		new Vector2(0.4f, 0.4f)
	};
	
	public virtual void SetValue(int val)
	{
		// Values outside 0–9, negatives included, fall back to the eleventh table entry, so the
		// index never leaves the array.
		if (val < 0 || val > 9) val = 10;
		renderer.material.mainTextureOffset = texCoord[val];
	}
	
	public virtual void Start()
	{
		
	}
	
	public virtual void Update()
	{
		
	}
}
