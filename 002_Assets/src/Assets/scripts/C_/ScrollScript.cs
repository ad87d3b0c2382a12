/*
 * Keeps a scroll of names and scrawl marks laid along a flat strip that bends onto a cylinder, and
 * animates each new entry. AddNewName rolls every entry up one line, spawns a text item at the
 * start and queues it for writing. AddNewScrawl spawns a scrawl item and starts the crossing-out
 * sequence, but is ignored until a name exists. Each Update slides the popup, advances the state
 * machine (cross out, wait for name, roll, write, idle) and places every item and the texture from
 * a shared roll offset.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityScript.Lang;

[System.Serializable]
public class ScrollScript : MonoBehaviour
{
	public float scrollRadius;
	public float preCurvedSurface;
	public float lineSpacing;
	public GameObject textPrefab;
	public GameObject scrawlPrefab;
	public float rollAnimationTime;
	public float scrawlAnimationTime;
	public GameObject scrollMeshObject;
	public AnimationCurve popupCurve;
	public AnimationCurve popupReturnCurve;
	public AnimationCurve rollUpCurve;
	public float popupTime;
	public float popupHoldTime;

	private List<ScrollEntry> writtenItems;
	private ScrollAnimationState animationState;
	private float animationStateBegan;
	private float popupPosition;
	private float lastPopupEvent;
	private float scrollUVPosition;
	private float scrollUVScale;
	/// <summary>
	/// Added to every entry position and to the texture offset. It is set to -lineSpacing on each
	/// roll-up, so nothing appears to move yet, and Rolling eases it back to 0.
	/// </summary>
	private float scrollRollOffset;
	private bool noNamesEnteredYet;

	private bool  textIsQueued;
	private ScrollItem lastScrawlObject;
	private ScrollItem lastTextObject;

	public ScrollScript()
	{
		scrollRadius = 1.0f;
		preCurvedSurface = 1.0f;
		lineSpacing = 0.2f;
		rollAnimationTime = 0.5f;
		scrawlAnimationTime = 0.6f;
		popupCurve = AnimationCurve.EaseInOut(0, -1, 1, 0);
		popupReturnCurve = AnimationCurve.EaseInOut(0, 0, 1, -1);
		rollUpCurve = AnimationCurve.EaseInOut(0, 1, 1, 0);
		popupTime = 0.5f;
		popupHoldTime = 1.0f;
		writtenItems = new List<ScrollEntry>();
		animationState = ScrollAnimationState.Idle;
		lastPopupEvent = -1000;
		// Converts line spacing into texture offset: with lineSpacing 0.2, each roll moves the
		// texture by 0.2/6 ≈ 0.033.
		scrollUVScale = 1.0f / 6.0f;
		noNamesEnteredYet = true;
	}
	
	public virtual void Start()
	{
		if (!(scrawlPrefab.GetComponent(typeof(ScrollItem)) as ScrollItem))
			Debug.LogError("Scrawl Prefab does not have a ScrollItem component");
		if (!(textPrefab.GetComponent(typeof(ScrollItem)) as ScrollItem))
			Debug.LogError("Text Prefab does not have a ScrollItem component");
		if (!(rollAnimationTime > 0)) Debug.LogError("ScrollScript.rollAnimationTime is less than or equal to 0!");
		if (scrollMeshObject == null) Debug.LogError("ScrollScript.scrollMeshObject not set!");
	}
	
	public virtual void Update()
	{
		UpdateScrollPopup();
		UpdateAnimationStates();
		UpdateScrollPositions();
	}
	
	public virtual void AddNewName(string name)
	{
		lastPopupEvent = Time.time;
		// Rolling up before adding keeps the new entry at position 0 rather than shifting it a
		// line.
		RollUpScroll();
		AddName(name);
		noNamesEnteredYet = false;
		// Picked up by the Idle or WaitingForName state, which starts the roll.
		textIsQueued = true;
	}
	
	public virtual void AddNewScrawl()
	{
		if (noNamesEnteredYet) return;
		lastPopupEvent = Time.time;
		AddScrawl();
		SetAnimationState(ScrollAnimationState.CrossingOutBegin);
	}
	
	private void AddScrawl()
	{
		ScrollEntry newEntry = new ScrollEntry();
		GameObject newObject = UnityEngine.Object.Instantiate(scrawlPrefab, transform.position, Quaternion.identity) as GameObject;
		newEntry.item = (ScrollItem)newObject.GetComponent(typeof(ScrollItem));
		newEntry.item.transform.parent = scrollMeshObject.transform;
		newEntry.position = 0;
		writtenItems.Add(newEntry);
		lastScrawlObject = newEntry.item;
	}
	
	private void AddName(string name)
	{
		ScrollEntry newEntry = new ScrollEntry();
		GameObject newObject = UnityEngine.Object.Instantiate(textPrefab, transform.position, Quaternion.identity) as GameObject;
		newEntry.item = (ScrollItem)newObject.GetComponent(typeof(ScrollItem));
		newEntry.item.SetName(name);
		newEntry.item.transform.parent = scrollMeshObject.transform;
		newEntry.position = 0;
		writtenItems.Add(newEntry);
		lastTextObject = newEntry.item;
	}
	
	private void RollUpScroll()
	{
		for (int i = 0; i < writtenItems.Count; i++)
		{
			ScrollEntry entry = writtenItems[i];
			entry.position += lineSpacing;
			// The entry has gone half way round the cylinder. With the defaults the limit is 1 + π
			// ≈ 4.14, so at spacing 0.2 an entry is removed on its 21st roll (4.2).
			if ((entry.position >= (preCurvedSurface + scrollRadius * Mathf.PI)))
			{
				UnityEngine.Object.Destroy(entry.item.gameObject);
				writtenItems.RemoveAt(i);
				// Steps back so the element shifted into slot i is not skipped.
				i--;
			}
		}
		
		scrollUVPosition += lineSpacing * scrollUVScale;
		// Cancels this roll's shift for now; the Rolling state animates it away.
		scrollRollOffset = -lineSpacing;
	}
	
	private void SetAnimationState(ScrollAnimationState newState)
	{
		animationState = newState;
		animationStateBegan = Time.time;
	}
	
	private void UpdateScrollPopup()
	{		
		// Evaluates the curve at popupPosition, then advances it by deltaTime/popupTime, clamped
		// to 0..1. With popupTime 0.5 it reaches 1 after half a second, and the default curve
		// lifts the mesh from y = -1 to 0.
		float popupCurveValue = popupCurve.Evaluate(popupPosition);
		Vector3 newScrollPosition = scrollMeshObject.transform.localPosition;
		newScrollPosition.y = popupCurveValue;
		scrollMeshObject.transform.localPosition = newScrollPosition;
		
		popupPosition += Time.deltaTime / popupTime;
		popupPosition = Mathf.Clamp01(popupPosition);
	}
	
	private void UpdateAnimationStates()
	{
		switch (animationState)
		{
		case ScrollAnimationState.CrossingOutBegin: {
			
			foreach (ScrollEntry entry in writtenItems)
			{
				entry.item.StopFadeIn();
			}
			lastScrawlObject.BeginFadeIn();
			SetAnimationState(ScrollAnimationState.CrossingOut);
			
			break;
		}
		case ScrollAnimationState.CrossingOut: {
			if (Time.time >= (animationStateBegan + scrawlAnimationTime))
			{
				SetAnimationState(ScrollAnimationState.WaitingForName);
			}
			break;
		}
		case ScrollAnimationState.WaitingForName: {
			if (textIsQueued)
			{
				SetAnimationState(ScrollAnimationState.Rolling);
			}
			break;
		}
		case ScrollAnimationState.Rolling: {
			// rollUpCurve goes from 1 to 0, so the offset eases from -lineSpacing to 0 over
			// rollAnimationTime.
			scrollRollOffset = -lineSpacing * rollUpCurve.Evaluate((Time.time  - animationStateBegan)
			                                                        / rollAnimationTime);
			if (Time.time >= (animationStateBegan + rollAnimationTime))
			{
				SetAnimationState(ScrollAnimationState.Writing);
			}
			break;
		}
		case ScrollAnimationState.Writing: {
			// Lasts one frame: it clears the queue, then fades in the newest name.
			textIsQueued = false;
			lastTextObject.SendMessage("BeginFadeIn");
			SetAnimationState(ScrollAnimationState.Idle);
			break;
		}
		case ScrollAnimationState.Idle: {
			if (textIsQueued)
			{
				SetAnimationState(ScrollAnimationState.Rolling);
			}
			break;
		}
		default: {
			break;
		}
		}
	}
	
	private void UpdateScrollPositions()
	{
		scrollMeshObject.renderer.material.SetTextureOffset("_MainTex", new Vector2(0,
			-(scrollUVPosition + scrollRollOffset * scrollUVScale)));
		
		foreach (ScrollEntry entry in writtenItems)
		{
			float effectiveEntryPosition = entry.position + scrollRollOffset;
			ScrollItem scrollItem = entry.item.GetComponent(typeof(ScrollItem)) as ScrollItem;
			if (!scrollItem)
			{
				Debug.LogError("ScrollScript: entry for object " + entry.item + " cannot find a ScrollItem component");
			}
			
			Vector3 localPosition = new Vector3(0, 0, 0);
			Vector3 localRotation = new Vector3(0, 90, 0);
			// On the flat part the item hangs below the curve start at z = -radius. For example,
			// effective 0 with preCurvedSurface 1 gives y = -1, z = -1.
			if (effectiveEntryPosition < preCurvedSurface)
			{
				localPosition.y += (effectiveEntryPosition - preCurvedSurface);
				localPosition.z -= scrollRadius;
			}
			else
			{
				// Arc length divided by radius gives the angle. With r = 1 and effective 1 + π/2,
				// the angle is π/2, so z = 0, y = 1 and the x rotation is 90°.
				float scrollPositionRadian = (effectiveEntryPosition - preCurvedSurface) / scrollRadius;
				localPosition.z -= Mathf.Cos(scrollPositionRadian) * scrollRadius;
				localPosition.y += Mathf.Sin(scrollPositionRadian) * scrollRadius;
				localRotation.x = (scrollPositionRadian * 360) / (2 * Mathf.PI);
			}
			
			// The offset is added in world space and is not rotated by the parent.
			entry.item.transform.position = entry.item.transform.parent.position + localPosition;
			entry.item.transform.localEulerAngles = localRotation + scrollItem.rotationOffset;
		}
	}
	
	[System.Serializable]
	private class ScrollEntry
	{
		public ScrollItem item;
		/// <summary>
		/// Distance along the scroll: 0 for the newest line, plus lineSpacing for each roll.
		/// </summary>
		public float position;
	}
	
	[System.Serializable]
	private enum ScrollAnimationState
	{
		Rolling = 0,
		WaitingForName = 1,
		Writing = 2,
		CrossingOutBegin = 3,
		CrossingOut = 4,
		Idle = 5
	}
}
