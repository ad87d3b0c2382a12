/*
 * Fades in a text item by driving the material's _ScreenXCull float from 0 to 1 over fadeInTime
 * after BeginFadeIn. StopFadeIn freezes whatever value was reached. SetName writes the item's text
 * into its TextMesh.
 */
using UnityEngine;

[System.Serializable]
public class ScrollItem : MonoBehaviour
{
	private bool isAnimating;
	private float animationStartTime;
	private float textMask;

	[SerializeField]
	private float fadeInTime;
	public Vector3 rotationOffset;

	public ScrollItem()
	{
		fadeInTime = 1.0f;
		rotationOffset = new Vector3(0, 0, 0);
	}
	
	public virtual void Start()
	{
		// fadeInTime divides the elapsed time in Update, so it must be above zero.
		if (!(fadeInTime > 0)) Debug.LogError("ScrollItem.fadeInTime must be more than 0!");
	}
	
	public virtual void BeginFadeIn()
	{
		isAnimating = true;
		animationStartTime = Time.time;
	}
	
	public virtual void StopFadeIn()
	{
		isAnimating = false;
	}
	
	public virtual void SetName(string name)
	{
		TextMesh textMesh = GetComponent(typeof(TextMesh)) as TextMesh;
		if (!textMesh) Debug.LogError("ScrollItem requires a TextMesh component in order to set the name!");
		textMesh.text = name;
	}
	
	public virtual void Update()
	{
		if (!renderer || !renderer.material) Debug.LogError("Scroll item has no shader or renderer to manipulate!");
		if (isAnimating)
		{
			// Lerp clamps its factor to 0–1. With fadeInTime 1 the mask is 0.5 half a second in
			// and stays at 1 after one second.
			textMask = Mathf.Lerp(0, 1.0f, (Time.time - animationStartTime) / fadeInTime);
			renderer.material.SetFloat("_ScreenXCull", textMask);
		}else
		{
			// Reapplies the last computed mask, so a stopped fade holds its value. Before any fade
			// the mask is 0.
			renderer.material.SetFloat("_ScreenXCull", textMask);
		}
	}
}
