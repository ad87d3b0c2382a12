/*
 * Fades this object's light between the A settings and the B settings over switchTime seconds.
 * InputOn and InputOff only set the direction of the fade, and Update moves the blend.
 */
using UnityEngine;

[System.Serializable]
public class LightSwitch : MonoBehaviour
{

	public Color colourA;
	public Color colourB;
	public float intensityA;
	public float intensityB;
	public float rangeA;
	public float rangeB;
	public float switchTime = 1.0f;
	private bool turnedOn;
	private float factor;
	
	virtual public void Update()
	{
	
		if (!light)
			return;

		// With switchTime 2, factor changes by 0.5 per second, so a full fade takes 2 seconds.
		if (turnedOn)
			factor += Time.deltaTime / switchTime;
		else
			factor -= Time.deltaTime / switchTime;

		// The clamp keeps factor in 0..1, so the blend never passes the A or B values.
		factor = Mathf.Clamp01(factor);

		light.color = colourA * (1 - factor) + colourB * factor;
		light.intensity = intensityA * (1 - factor) + intensityB * factor;
		light.range = rangeA * (1 - factor) + rangeB * factor;
	}

	virtual public void InputOn()
	{
		turnedOn = true;
	}

	virtual public void InputOff()
	{
		turnedOn = false;
	}
}
