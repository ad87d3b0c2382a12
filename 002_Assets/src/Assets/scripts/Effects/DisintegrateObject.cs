using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

/// <summary>
/// Death effect: freezes the body and swaps in disintegrateMaterial. After freezeDelay it drives
/// _Position from 1 down to 0 over disintegrationTime and spawns ash near vertices of matching
/// colour, then destroys the object.
/// </summary>
[System.Serializable]
[AddComponentMenu("Scripts/Effects/Disintegrate Object")]
[RequireComponent(typeof(AssignVertexColourRange))]
public class DisintegrateObject : DeathEffect
{
	public Material disintegrateMaterial;
	public Transform flareParticle;
	public Transform ashParticle;
	public float freezeDelay = 1;
	public float disintegrationTime = 1;
	public float ashNormalOffset;
	private float startTime;
	
	private float disintegrationPosition = 1;
	private float disintegrationSettle = 1;
	private Transform ashEffect;
	private AssignVertexColourRange vertexColourAssigner;
	
	// Sort the mesh vertex positions so we can quickly find the ones closest to the disintegration point and the "ash factor"
	private SortedVertex[] meshVertices;
	
	private float ashLockToVertexTime = 0.1f;
	private float ashLockVertexRange = 0.1f;
	
	private Thread sortThread;
	
	// Private struct to hold the sorted vertices and all information about them
	[System.Serializable]
	private struct SortedVertex
	{
		public Vector3 position;
		public Vector3 normal;
		public Color color;
	}
	
	// Private class to sort mesh vertices by colour, lowest to highest
	[System.Serializable]
	private class SortVertexByColourSorter : System.Collections.IComparer
	{
		public int Compare (System.Object a, System.Object b)
		{
			// Orders by the red channel, ascending; anything that isn't a SortedVertex compares as
			// equal.
			if ((a is SortedVertex) && (b is SortedVertex)) {
				SortedVertex c1 = (SortedVertex)a;
				SortedVertex c2 = (SortedVertex)b;
				float diff = c1.color.r - c2.color.r;
				if (diff < 0) {
					return -1;
				} else if (diff > 0) {
					return 1;
				}
			}
			return 0;
		}
	}
	
	// Set up components, effects and the vertex sorting thread
	void Start ()
	{
		// Get required components
		vertexColourAssigner = (AssignVertexColourRange)this.GetComponent (typeof(AssignVertexColourRange));
		
		// Set flare particles on capsule colliders to look more in line with the dissappearing effect (while the colliders have their bounds)
		CreateParticlesOnColliders (flareParticle);
		
		// Make sure there are no issues from physics, for example feet artificially reacting
		FreezeBody ();
		
		// Set shader to all children rigid bodies
		ApplyMaterial ();
		
		// Store the start time
		startTime = Time.time;
		
		// Check so disintegration time actually is set above 0
		if (disintegrationTime <= 0) {
			Debug.LogWarning ("DisintegrationTime must be a positive number!");
			// Zero would divide by zero in Update, and a negative value would make
			// disintegrationPosition rise instead of fall.
			disintegrationTime = 1;
		}

		// Settle amount is constant, cache it and apply its use in the degradation equation
		disintegrationSettle = disintegrateMaterial.GetFloat ("_SettleAmount");
		
		// Load thread
		sortThread = new Thread (() => GenerateOrderedVertexList ());
		// meshVertices is written on this thread and read only after Update has joined it.
		sortThread.Start ();
	}
	
	// Handle disintegration and position of material based on fade status
	void Update ()
	{
		float timeSinceStart = Time.time - startTime;
		// Join blocks once and returns at once on later frames. With freezeDelay 1 and
		// disintegrationTime 1, at 1.5 s the position is 1 - 0.5/1 = 0.5.
		if (timeSinceStart > freezeDelay) {
			// Wait for thread to finish
			sortThread.Join ();
			
			// Set material setting
			disintegrationPosition = 1.0f - ((timeSinceStart - freezeDelay) / disintegrationTime);
			
			// Handle ash
			if (!ashEffect) {
				// Created only once, at the object's position with the prefab's own rotation.
				ashEffect = (Transform)Instantiate (ashParticle, this.transform.position, this.ashParticle.rotation);
			}
			
			// Calculate where matter should be "stuck" by applying the degradation coefficient
			float degradation = (disintegrationPosition * disintegrationSettle) - (disintegrationSettle - 1);
						
			// Calculate where the ash can lock somewhat closely to the vertices, and whether or not it's lockable at all (is there vertices through disintegration)
			int lockMinIndex = FindLowestVertexGreaterThan (disintegrationPosition - ashLockVertexRange, 0, (meshVertices.Length - 1));
			int lockMaxIndex = FindHighestVertexLessThan (disintegrationPosition + ashLockVertexRange, 0, (meshVertices.Length - 1));
			
			// Update particles if they have a valid index range
			if ((lockMinIndex >= 0) && (lockMaxIndex >= 0)) {
				// Retrieve particle system and particles
				ParticleSystem ashParticles = ashEffect.particleSystem;
				ParticleSystem.Particle[] particles = new ParticleSystem.Particle[ashParticles.particleCount];
				ashParticles.GetParticles (particles);
				
				// Lock young particles to a random vertex near the disintegration point
				int lockRandomIndex;
				for (int i = 0; i < particles.Length; i++) {
					// lifetime counts down, so this difference is the particle's age; only
					// particles younger than 0.1 s are moved.
					if ((particles [i].startLifetime - particles [i].lifetime) < ashLockToVertexTime) {
						// Find vertex position and normal out, set position and lifetime
						lockRandomIndex = Random.Range (lockMinIndex, lockMaxIndex);
						// Vertices are offset by this object's position only, not its rotation or
						// scale. The normal is always up, so ashNormalOffset lifts the ash
						// vertically. Random.Range on ints never returns lockMaxIndex itself.
						particles [i].position = meshVertices [lockRandomIndex].position + (meshVertices [lockRandomIndex].normal * ashNormalOffset) + this.transform.position;
						// Sets the particle's age to exactly ashLockToVertexTime, so each particle
						// is moved once and never again.
						particles [i].lifetime = particles [i].startLifetime - ashLockToVertexTime;
					}
				}
				
				// Save configured particles to the array
				ashParticles.SetParticles (particles, particles.Length);
			}
		}
		// Runs every frame, so before freezeDelay the material holds position 1.
		SetMaterialSettings ();
		
		// Start destroying if time has passed since startup
		if (timeSinceStart > (freezeDelay + disintegrationTime)) {
			// With the defaults the object is removed 2 s after Start.
			Destroy (this.gameObject);
		}
	}
	
	// The main task, which sorts the vertices from the mesh
	public IEnumerator GenerateOrderedVertexList ()
	{				
		// Retrieve position cache list
		ArrayList unsortedVertexList = vertexColourAssigner.GetPosedMeshVertices ();
		ArrayList unsortedVertexColourList = vertexColourAssigner.GetPosedMeshColours ();
		
		// Get total size of vertex arrays
		int vertexCount = 0;
		foreach (Vector3[] positions in unsortedVertexList) {
			vertexCount += positions.Length;
		}
		
		// Fill the array with all vertices, which we then sort so they can be looked up by disintegrationPosition
		meshVertices = new SortedVertex[vertexCount];
		int meshVertexIndex = 0;
		for (int arrayIndex = 0; arrayIndex < unsortedVertexList.Count; arrayIndex++) {
			// Retrieve position and colour arrays
			Vector3[] positions = (Vector3[])unsortedVertexList [arrayIndex];
			// Each colour array must be at least as long as its matching position array.
			Color[] colours = (Color[])unsortedVertexColourList [arrayIndex];
			
			// Handle ashed position and normal
			for (int subIndex = 0; subIndex < positions.Length; subIndex++) {
				meshVertices [meshVertexIndex].position = positions [subIndex];
				// Normals are not read from the mesh; every vertex uses world up.
				meshVertices [meshVertexIndex].normal = new Vector3 (0, 1, 0);
				meshVertices [meshVertexIndex].color = colours [subIndex];
				meshVertexIndex++;
			}
		}

		// Sort the mesh vertices list using the sort function
		System.Array.Sort (meshVertices, new SortVertexByColourSorter ());
		
		// The method has no yield, so its whole body runs on the calling thread when invoked; the
		// returned enumerator is empty.
		return new object[0].GetEnumerator ();
	}
	
	// Finds the lowest vertex index in an area where an exact index potentially isn't matched
	private int FindLowestVertexGreaterThan (float target, int minIndex, int maxIndex)
	{
		// Invalid if the range has become invalid, return signifying failure
		if (maxIndex < minIndex) {
			return -1;
		}
		
		// Divide lookup area and do a binary search on the list of the area we're at currently, go higher up in indices if we're higher
		int middleIndex = (minIndex + maxIndex) / 2;
		// Binary search for the lowest index whose grayscale is at least target; it relies on
		// grayscale ascending with index.
		if (meshVertices [middleIndex].color.grayscale >= target) {
			// Searched value is higher on the grayscale, check if the value before it's also greater
			int subIndex = FindLowestVertexGreaterThan (target, minIndex, (middleIndex - 1));
			return subIndex < 0 ? middleIndex : subIndex;
		} else {
			// Searched value is too low, go higher up in the list to reach a higher mesh value
			return FindLowestVertexGreaterThan (target, (middleIndex + 1), maxIndex);
		}
	}
	
	// Finds the highest vertex index less than a target in an area with a lower index than a boundary
	private int FindHighestVertexLessThan (float target, int minIndex, int maxIndex)
	{
		// Invalid if the range has become invalid, return signifying failure
		if (maxIndex < minIndex) {
			return -1;
		}
		
		// Divide lookup area and do a binary search on the list of the area we're at currently, go lower down in indices if we're lower
		int middleIndex = (minIndex + maxIndex) / 2;
		// Mirrors the search above: returns the highest index whose grayscale is at most target,
		// or -1.
		if (meshVertices [middleIndex].color.grayscale <= target) {
			// Searched value is lower on the grayscale, check if a value after it's also lower
			int subIndex = FindHighestVertexLessThan (target, (middleIndex + 1), maxIndex);
			return subIndex < 0 ? middleIndex : subIndex;
		} else {
			// Searched value is too high, go lower down in the list to reach a lower mesh value
			return FindHighestVertexLessThan (target, minIndex, (middleIndex - 1));
		}
	}
	
	// Looks for rigidbodies and stop them from moving, important in particular for feet
	private void FreezeBody ()
	{
		// Kinematic bodies and disabled colliders keep physics from moving the pose while it
		// fades.
		foreach (Rigidbody rig in this.GetComponentsInChildren(typeof(Rigidbody))) {
			rig.isKinematic = true;
		}
		
		foreach (Collider col in this.GetComponentsInChildren(typeof(Collider))) {
			col.enabled = false;
		}
	}
	
	// Applies the defined material with its shader to all the skinned meshes of the body
	private void ApplyMaterial ()
	{
		foreach (SkinnedMeshRenderer ren in this.GetComponentsInChildren(typeof(SkinnedMeshRenderer))) {
			Material[] ms = ren.materials;
			for (int i = 0; i < ms.Length; i++) {
				ms [i] = disintegrateMaterial;
			}
			// materials returns a copy, so the array must be assigned back; every slot gets the
			// same material.
			ren.materials = ms;
		}
	}
	
	// Goes through all colliders inside the body and add an associated particle effect
	private void CreateParticlesOnColliders (Transform particle)
	{
		// Must run before FreezeBody disables the colliders, since their bounds place the
		// particles.
		foreach (Collider col in this.GetComponentsInChildren(typeof(Collider))) {
			// Add related particle
			Transform newParticle = (Transform)Instantiate (particle, col.bounds.center, col.transform.rotation);
		}
	}
	
	// Handle all relevant skinned mesh renderer materials on the body and setup settings
	private void SetMaterialSettings ()
	{
		// Go through all mesh renderers
		foreach (SkinnedMeshRenderer ren in this.GetComponentsInChildren(typeof(SkinnedMeshRenderer))) {
			// Reading materials yields this renderer's own instances, so _Position changes per
			// body rather than on the shared disintegrateMaterial asset.
			foreach (Material mat in ren.materials) {
				// Set disintegration state in the material
				mat.SetFloat ("_Position", disintegrationPosition);
			}
		}
	}
}
