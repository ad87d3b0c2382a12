/*
 * Each frame sweeps the material's _Position between 0 and 1 on a sine wave, and speed sets how
 * fast.
 */
using UnityEngine;

[System.Serializable]
public class FabricationShaderOscillateScript : MonoBehaviour
{
	
	public float speed = 1;

	virtual public void Start()
	{
	
	}

	virtual public void Update()
	{

		renderer.material.SetFloat("_Position", Mathf.Sin(Time.time * speed) * 0.5f + 0.5f);
	}
}
