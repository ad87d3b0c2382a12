/*
 * Moves a ring of spawned dummy transforms around a loop made of two straight runs, each as long
 * as the distance from pointA to pointB, joined by half circles of the given radius. The dummies
 * carry spawned prefab copies and reparented scene objects. Start measures the loop and splits the
 * configured entries into prefabs to spawn and transforms already in this hierarchy. It then
 * repeats the prefab pattern around the perimeter, spawns a dummy for each entry and chains a
 * connector between neighbouring dummies. Each FixedUpdate advances a shared cyclePosition and
 * places every dummy by its own offset plus that position. Button input flips running relative to
 * startRunning.
 */
using UnityEngine;
using UnityScript.Lang;

[AddComponentMenu("Scripts/Object Scripts/Conveyor Controller")]
public class ConveyorController : Controller, ITrap{
	public  bool  startRunning =  true;
	public  bool  evenSpacing =  true;
	/// <summary>
	/// Fraction of the whole loop travelled per second while running; 0.2 takes five seconds per
	/// lap.
	/// </summary>
	public  float  cycleFrequency =  0.2f;
	public  bool  reverse;
	public  bool  rotateChildren =  true;
	/// <summary>
	/// Once input stops the belt, this keeps it moving until cyclePosition comes back to near zero.
	/// </summary>
	public  bool  finishLoop;
	public  GameObject  attachedObjectButton;
	public  Transform  dummyPrefab;
	public  Transform  connectorPrefab;
	/// <summary>
	/// Shared loop position in [0, 1), added to every entry's cycleOffset.
	/// </summary>
	private  float  cyclePosition;
	[SerializeField]
	private  float  radius;
	public  Vector3  pointA;
	public  Vector3  pointB;
	/// <summary>
	/// Loop measurements are set once in Start; FixedUpdate reads circleHalfArc and totalPerimeter
	/// but does not recompute them.
	/// </summary>
	private  float  straightLength;
	private  float  circleHalfArc;
	private  float  totalPerimeter;
	[SerializeField]
	public  ConveyorController.ConveyorAttachInfo[]  conveyorObjectsList;
	private  Array  prefabObjectList;
	private  Array  existingObjectList;
	/// <summary>
	/// Expanded runtime entries, one per prefab per pattern repeat, each with its own dummy.
	/// </summary>
	private  ConveyorController.ConveyorAttachInfo[]  prefabObjects;
	private  ConveyorController.ConveyorAttachInfo[]  existingObjects;
	[System.NonSerialized]
	public  bool  running;
	private  Vector3  up;
	private  Vector3  right;
	/// <summary>
	/// Shares of the perimeter: one half circle, and one straight run (half the loop minus one half
	/// circle).
	/// </summary>
	private  float  circlePercentage;
	private  float  lengthPercentage;
	public virtual void  Reset (){
		// Editor callback that fills in the dummy from the object tagged ConveyorDummy when none
		// is assigned.
		if (!dummyPrefab)
			dummyPrefab = GameObject.FindWithTag("ConveyorDummy").transform;
	}
	public virtual void  Start (){
		straightLength = Vector3.Distance(pointA, pointB);
		// Two half circles make one full circle, plus both straight runs: radius 1 and points 4
		// apart give 2π + 8 ≈ 14.28.
		totalPerimeter = radius * 2 * Mathf.PI + straightLength * 2;
		circleHalfArc = (radius * Mathf.PI);
		SplitPrefabAndExistingObjects();
		// With no prefab entry, one entry holding a new empty GameObject is added so the pattern
		// has one slot; having no renderer, its width comes from the dummy's bounds.
		if (prefabObjectList.length==0)	{
			ConveyorController.ConveyorAttachInfo info = new ConveyorController.ConveyorAttachInfo();
			info.@object = new GameObject().transform;
			prefabObjectList.Push(info);
		}
		
		float patternLength = GetPatternLength();
		PopulateInternalAttachLists(patternLength);
		InstantiateObjects();
		running = startRunning;
	}
	public virtual void  SplitPrefabAndExistingObjects (){
		existingObjectList = new Array();
		prefabObjectList = new Array();
		// Includes this object's own transform as well as its children.
		Component[] sceneTransforms = GetComponentsInChildren(typeof(Transform));
		for (int objecti=0, objecti_max=conveyorObjectsList.Length; objecti<objecti_max; objecti++){
			// Entries with no object are neither spawned nor attached.
			if (!conveyorObjectsList[objecti].@object)
				continue;
			bool existing = false;
			for (int sceneTransformi=0, sceneTransformi_max=sceneTransforms.Length; sceneTransformi<sceneTransformi_max; sceneTransformi++)
				if (sceneTransforms[sceneTransformi].name == conveyorObjectsList[objecti].@object.name)
				{
					existingObjectList.Push(conveyorObjectsList[objecti]);
					existing = true;
					break;
				}
			if (!existing)
				prefabObjectList.Push(conveyorObjectsList[objecti]);
		}
	}
	public virtual float  GetPatternLength (){
		float patternSize = 0;
		// Pattern length is the sum of each prefab renderer's world-space x extent, using the
		// dummy's width for prefabs without a renderer; widths 1 and 0.5 give 1.5.
		Vector3 boundingSize = dummyPrefab.gameObject.renderer.bounds.size;
		foreach (ConveyorController.ConveyorAttachInfo pre in prefabObjectList){
			if (pre.@object.gameObject.renderer)
				patternSize += pre.@object.renderer.bounds.size.x;
			else
				patternSize += boundingSize.x;
		}
		return patternSize;
	}
	public virtual void  PopulateInternalAttachLists (float patternLength){
		Array list = new Array();
		// Repeats the whole prefab list at steps of patternLength until the perimeter is covered.
		// A perimeter of 14.28 with a pattern of 3 gives offsets 0, 3, 6, 9 and 12, so five copies
		// of each prefab. The step must be positive for the loop to end.
		for (float offset = 0; offset < totalPerimeter; offset+=patternLength){
			foreach (ConveyorController.ConveyorAttachInfo pre in prefabObjectList)
			{
				ConveyorController.ConveyorAttachInfo info = new ConveyorController.ConveyorAttachInfo();
				// Offset as a fraction of the loop; CreateAttachedObjectsFromPrefabs later
				// replaces it.
				info.cycleOffset = offset / totalPerimeter;
				info.@object = pre.@object;
				info.rotation = pre.rotation;
				info.position = pre.position;
				list.Push(info);
			}
		}
		// Converts the UnityScript arrays into the typed arrays that every later step reads.
		prefabObjects = (ConveyorController.ConveyorAttachInfo[])list.ToBuiltin(typeof(ConveyorController.ConveyorAttachInfo));
		existingObjects = (ConveyorController.ConveyorAttachInfo[])existingObjectList.ToBuiltin(typeof(ConveyorController.ConveyorAttachInfo));
	}
	public virtual void  InstantiateObjects (){
		int itemCount = 0;
		// Dummies are spawned first because connectors and existing objects attach to them.
		for (int objecti=0, objecti_max=prefabObjects.Length; objecti<objecti_max; objecti++){
			CreateAttachedObjectsFromPrefabs(prefabObjects[objecti], itemCount);
			itemCount++;
		}
		// Starting from the last entry makes the first connector point at the last dummy, closing
		// the ring; every other connector points at the entry before it.
		ConveyorController.ConveyorAttachInfo lastEntry = prefabObjects[prefabObjects.Length-1];
		
		for (int objecti=0, objecti_max=prefabObjects.Length; objecti<objecti_max; objecti++){
			CreateConnector(prefabObjects[objecti], lastEntry);
			lastEntry = prefabObjects[objecti];
		}
		AttachExistingObjects();
	}
	public virtual void  CreateAttachedObjectsFromPrefabs (ConveyorController.ConveyorAttachInfo prefab, int itemCount){
		// FixedUpdate moves this dummy, not the object, so each entry gets a fresh dummy under
		// this transform.
		prefab.dummy = (Transform)GameObject.Instantiate(dummyPrefab, Vector3.zero, Quaternion.identity);
		prefab.dummy.parent = transform;
		Quaternion rot = Quaternion.identity;
		rot.eulerAngles = prefab.rotation;
		if (prefab.@object) {
			// Replaces the prefab reference in the entry with the spawned copy, placed at the
			// entry's position and rotation and then parented to the dummy.
			prefab.@object = (Transform)GameObject.Instantiate(prefab.@object, prefab.position, rot);
			prefab.@object.parent = prefab.dummy;
			if (attachedObjectButton != null)
				attachedObjectButton.SendMessage("AddToTriggeredObjects", prefab.@object.gameObject, SendMessageOptions.DontRequireReceiver);
		}
		// Spaces entries evenly by index over the loop regardless of their widths; with 10
		// entries, entry 3 gets 0.3.
		prefab.cycleOffset = (1f/prefabObjects.Length)*itemCount;
	}
	public virtual void  CreateConnector (ConveyorController.ConveyorAttachInfo currentEntry, ConveyorController.ConveyorAttachInfo lastEntry){
		Transform newObj = (Transform)GameObject.Instantiate(connectorPrefab, new Vector3(0,0,0), Quaternion.identity);
		newObj.parent = currentEntry.dummy;
		// Uses SendMessage's default option that requires a receiver, so the connector prefab is
		// expected to handle SetTarget.
		newObj.SendMessage("SetTarget",lastEntry.dummy);
	}
	public virtual void  AttachExistingObjects (){
		// An existing entry keeps its inspector cycleOffset and is parented to the prefab entry
		// with the same offset or the one before it. With entries at 0, 0.25, 0.5 and 0.75, an
		// offset of 0.3 lands on the 0.25 entry's dummy.
		for (int objecti=0, objecti_max=existingObjects.Length; objecti<objecti_max; objecti++){
			ConveyorController.ConveyorAttachInfo prevPrefab = null;
			for (int prefabi=0, prefabi_max=prefabObjects.Length; prefabi<prefabi_max; prefabi++){
				if (existingObjects[objecti].cycleOffset == prefabObjects[prefabi].cycleOffset){
					AttachObject(existingObjects[objecti], prefabObjects[prefabi]);
					prevPrefab = prefabObjects[prefabi];
					continue;
				}
				if (prevPrefab != null && prevPrefab.cycleOffset < existingObjects[objecti].cycleOffset && prefabObjects[prefabi].cycleOffset > existingObjects[objecti].cycleOffset){
					AttachObject(existingObjects[objecti], prevPrefab);
					continue;
				}
				// An entry at offset 0 is only kept as the previous entry on an exact match, so an
				// offset between 0 and the next entry attaches nowhere.
				if (prefabObjects[prefabi].cycleOffset == 0)
					continue;
				prevPrefab = prefabObjects[prefabi];
			}
		}
	}
	public virtual void  AttachObject (ConveyorController.ConveyorAttachInfo existingObj, ConveyorController.ConveyorAttachInfo conveyorPart){
		Quaternion rot = Quaternion.identity;
		rot.eulerAngles = existingObj.rotation;
		// Snaps to the dummy's world position and sets the world rotation from the entry's euler
		// angles before parenting, so the object sits exactly on the dummy.
		existingObj.@object.position = conveyorPart.dummy.position;
		existingObj.@object.rotation = rot;
		existingObj.@object.parent = conveyorPart.dummy;
	}
	public virtual void  DestroyExistingObjects (){
		for (int prefabi=0, prefabi_max=prefabObjects.Length; prefabi<prefabi_max; prefabi++){
			// Destroying a dummy also destroys its children, including its connector and any
			// attached existing objects.
			UnityEngine.Object.Destroy(prefabObjects[prefabi].@object.gameObject);
			UnityEngine.Object.Destroy(prefabObjects[prefabi].dummy.gameObject);
		}
		// An empty array leaves FixedUpdate with nothing to move.
		prefabObjects = new ConveyorController.ConveyorAttachInfo[0];
	}
	public virtual void  FixedUpdate (){
		//reset variables in case of editor reevaluation
		right = (pointA - pointB).normalized;
		// Perpendicular to the A-B direction in the XY plane; the first straight run is offset to
		// this side.
		up = Vector3.Cross(right, Vector3.forward);
		circlePercentage = circleHalfArc / totalPerimeter;
		lengthPercentage = 0.5f - circlePercentage;
		float amt = cycleFrequency * Time.deltaTime;
		
		// With finishLoop, movement after stopping continues only while cyclePosition exceeds one
		// step, so it halts once it comes back to within one step above zero.
		if (running || ( finishLoop && (cyclePosition - amt) > 0 ) ){
			// Repeat wraps both directions into [0, 1): 0.98 + 0.05 gives 0.03, and 0.02 - 0.05
			// gives 0.97.
			cyclePosition = Mathf.Repeat((cyclePosition + (reverse ? -1 : 1) * amt), 1);
		}
		
		for (int objecti=0, objecti_max=prefabObjects.Length; objecti<objecti_max; objecti++)
			UpdateConveyorObject(prefabObjects[objecti]);
	}
	private  void  UpdateConveyorObject (ConveyorController.ConveyorAttachInfo entry){
		float cycleOffset = entry.cycleOffset;
		cycleOffset = Mathf.Repeat(cycleOffset + cyclePosition, 1);
		Vector3 position = new Vector3(0,0,0); 
		float rotation = 0;
		float angle = 0;
		//calculate variables
		float startingAngle = Vector3.Angle((pointA - pointB), Vector3.left );
		if (pointB.y > pointA.y){
			startingAngle = -startingAngle;
		}
		// Four segments in order: the straight run on the up side, the half circle at the end
		// toward pointA, the straight run on the down side, then the other half circle. With
		// circlePercentage 0.22 and lengthPercentage 0.28, an offset of 0.14 falls in the middle
		// of the first run.
		if (cycleOffset < lengthPercentage ){
			//on pointA straight line
			position += GetStraightLengthPosition(cycleOffset/lengthPercentage-.5f);
			rotation = startingAngle;
		}
		else if (cycleOffset < .5f) {
			//from pointA straight line to pointB side of circle
			
			angle = ((cycleOffset - lengthPercentage) / circlePercentage) * Mathf.PI;
			position = GetCircularPosition(angle, 1);
			// Turns the object through 180 degrees across the curve.
			rotation = Mathf.LerpAngle(startingAngle, startingAngle - 180, angle / Mathf.PI);
			
		}
		else if (cycleOffset < .5f + lengthPercentage) {
			//on pointB straight line
			position -= GetStraightLengthPosition((cycleOffset - .5f)/lengthPercentage-.5f);
			rotation = startingAngle + 180;
		}
		else {
			//from pointB straight line to pointA side of circle
			angle = ((cycleOffset - lengthPercentage - .5f) / circlePercentage) *  Mathf.PI + Mathf.PI;
			position = GetCircularPosition(angle, -1);
			rotation = Mathf.LerpAngle(startingAngle + 180, startingAngle, (angle - Mathf.PI) / Mathf.PI);
		}
		MoveConveyorObjects(entry, position, rotation);
	}
	public virtual Vector3  GetStraightLengthPosition (float offset){
		// Positions are local to this transform and centred on its origin, not on pointA or
		// pointB.
		return right * offset * straightLength + up * radius;
	}
	public virtual Vector3  GetCircularPosition (float angle, int sign){
		// Equals sign times half the straight length along right, plus the radius along up at
		// angle 0 or along -up at π; these are the run ends.
		return sign * right*.5f*straightLength + (up*radius*Mathf.Cos(angle) + right*radius*Mathf.Sin(angle));
	}
	public virtual void  MoveConveyorObjects (ConveyorController.ConveyorAttachInfo entry, Vector3 position, float angle){
		// Moves through the Rigidbody, so the dummy prefab must have one, and converts the local
		// point to world space here.
		entry.dummy.rigidbody.MovePosition(transform.TransformPoint(position));
		if (!rotateChildren)
			angle = 0;
		Vector3 euler = new Vector3(0,0,angle); 
		Quaternion rotate = Quaternion.Euler(euler); 
		entry.dummy.rigidbody.MoveRotation(transform.rotation * rotate);
	}
	[System.Serializable]
	public class ConveyorAttachInfo{
		public  Transform @object;
		public  Vector3 position;
		public  Vector3 rotation;
		public  float cycleOffset;
		[System.NonSerialized]
		public  Transform dummy;
		public  bool isPrefab =  true;
	}
	public virtual void  InputOn (){
		// Input inverts the start state: a belt that starts running stops while input is on, and
		// one that starts stopped runs.
		running = !startRunning;
	}
	public virtual void  InputOff (){
		running = startRunning;
	}
	public virtual Vector3 GetPointA ()
	{
		return pointA;
	}
	public virtual void SetPointA (Vector3 input)
	{
		pointA = input;
	}
	public virtual Vector3 GetPointB ()
	{
		return pointB;
	}
	public virtual void SetPointB (Vector3 input)
	{
		pointB = input;
		
	}
	public virtual float GetRadius ()
	{
		return radius;
	}
	public virtual void SetRadius (float input)
	{
		radius = input;
		
	}
	public virtual void OnDrawGizmos(){
		Gizmos.DrawIcon(transform.position, "Skull And Crossbones Icon.tif");
		Gizmos.color = new Color(1,0,0,1);
		Vector3 dir = Vector3.zero;
		Vector3 zDir = Vector3.zero;
		int axis = 1;
		// Offsets the outline along y for shallow lines and along x for steep ones. A vertical
		// line divides by zero, the comparison then fails, and x is chosen.
		if (!(Mathf.Abs((pointB.y - pointA.y)/(pointB.x - pointA.x)) <= 1))
			axis = 0;
		
		dir[axis] = radius;
		zDir[axis] = -radius;
		// Draws both straight edges and a sphere at each end, reading pointA and pointB as world
		// positions.
		Gizmos.DrawLine(pointA+dir, pointB-zDir);
		Gizmos.DrawLine(pointA-dir, pointB+zDir);
		Gizmos.DrawSphere(pointA,radius);
		Gizmos.DrawSphere(pointB,radius);
	}
}
