using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
[System.Serializable]
public class CannonSights : MonoBehaviour
{
    /// public fields
    public LineRenderer ricochetMarker;
    public float ricochetProjectionAmount = 3;
    public float fadeInTime = 0.5f;
    public float pulseTime = 0.15f;
    public Color baseSightColor = Color.white;
    public Color pulseColor = Color.white;
    public AnimationCurve pulseCurve = AnimationCurve.Linear(0,0,1,1);
        
    /// private fields
    private LineRenderer lineRenderer;
    private bool isActive = false, pulsing = false;
    private float opacityAmount, pulseAmount;
    
	/// <summary>
	/// Initializes CannonSights.
	/// </summary>
	public virtual void Start()
	{
		lineRenderer = (LineRenderer)GetComponent("LineRenderer");
	}
	
	/// <summary>
	/// Called each frame to update CannonSight graphical effects.
	/// </summary>
    public virtual void Update()
    {
        // update optional pulse parameter
        if(pulsing)
        {
            pulseAmount += Time.deltaTime/pulseTime;	//move
            if(pulseAmount > 1)
            {
                pulsing = false;
                pulseAmount = 0;
            }
        }

        // edit opacity
        if(isActive)
            opacityAmount += Time.deltaTime/fadeInTime;
        else
            opacityAmount -= Time.deltaTime/fadeInTime;

        // clamp opacity to maximum and minimum allowed
        opacityAmount = Mathf.Clamp01(opacityAmount);
        
        // calculate line color
        Color lineColor = baseSightColor;
        lineColor.a *= opacityAmount;
        if(pulsing) lineColor = Color.Lerp(lineColor, pulseColor, pulseCurve.Evaluate(pulseAmount));

        // set color
        lineRenderer.material.color = lineColor;
        ricochetMarker.material.color = lineColor;
		renderer.material.color = lineColor;
    }

	/// <summary>
	/// Sets the sight segment coordinates.
	/// </summary>
	/// <param name='shotOrigin'>
	/// Shot origin.
	/// </param>
	/// <param name='ricochetPoint'>
	/// Ricochet point.
	/// </param>
	/// <param name='ricochetDirection'>
	/// Ricochet direction.
	/// </param>
	public virtual void SetSightCoordinates(Vector3 shotOrigin, Vector3 ricochetPoint, Vector3 ricochetDirection)
	{
		transform.position = ricochetPoint;
        lineRenderer.SetPosition(0, shotOrigin);
		lineRenderer.SetPosition(1, ricochetPoint);
		ricochetMarker.SetPosition(0, ricochetPoint);
		ricochetMarker.SetPosition(1, ricochetPoint + ricochetDirection*ricochetProjectionAmount);
	}
	
	/// <summary>
	/// Enable CannonSights.
	/// </summary>
	public virtual void Enable()
	{
		isActive = true;
	}
	
	/// <summary>
	/// Disable CannonSights.
	/// </summary>
	public virtual void Disable()
	{
		isActive = false;
	}

	/// <summary>
	/// Initialize CannonSight visual pulse effect.
	/// </summary>
    public virtual void Pulse()
    {
        pulsing = true;
    }
}
