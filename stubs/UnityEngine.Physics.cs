// Stand-in for Unity's physics (UnityEngine): a plain engine of boxes (axis-aligned bounds), spheres and upright
// capsules. Bodies integrate each fixed step, overlapping pairs get trigger and collision messages, solid contacts
// push bodies out, take away their speed into each other and their sliding by friction, joints hold their body at
// its offset from the connected one. Written from the game's callers and Unity's docs.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
	public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }
	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
		FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
	}

	public class PhysicMaterial : Object { }

	public class Rigidbody : Component
	{
		Vector3 linear;
		public Vector3 angularVelocity;
		public float mass = 1f, drag, angularDrag = 0.05f, sleepVelocity = 0.14f, maxAngularVelocity = 7f;
		public bool useGravity = true, isKinematic, freezeRotation;
		public RigidbodyConstraints constraints;
		public RigidbodyInterpolation interpolation;
		internal Vector3 force, torque, motion;
		internal bool sleeping;
		// Setting the velocity wakes the body, as in Unity.
		public Vector3 velocity { get { return linear; } set { linear = value; sleeping = false; } }
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
		public void AddForce(float x, float y, float z, ForceMode mode) { AddForce(new Vector3(x, y, z), mode); }
		public void AddForce(Vector3 f) { AddForce(f, ForceMode.Force); }
		public void AddForce(Vector3 f, ForceMode mode)
		{
			sleeping = false;
			switch (mode)
			{
				case ForceMode.Force: force += f / mass; break;
				case ForceMode.Acceleration: force += f; break;
				case ForceMode.Impulse: linear += f / mass; break;
				default: linear += f; break;
			}
		}
		public void AddTorque(Vector3 t, ForceMode mode)
		{
			sleeping = false;
			// Force and Impulse torque are divided by mass here. Unity divides by the body's
			// inertia tensor, so there a body's shape and size also change how fast it spins.
			if (mode == ForceMode.Force || mode == ForceMode.Acceleration) torque += mode == ForceMode.Force ? t / mass : t;
			else angularVelocity += mode == ForceMode.Impulse ? t / mass : t;
		}
		// The push falls off with distance from the centre and points away from it (lifted by upwardsModifier).
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode)
		{
			Vector3 from = explosionPosition - Vector3.up * upwardsModifier;
			float falloff = explosionRadius > 0 ? Mathf.Clamp01(1f - (position - explosionPosition).magnitude / explosionRadius) : 1f;
			// The push acts through the body's centre, so it never spins the body. Unity applies
			// it at the point on the body's colliders nearest the explosion, which can add spin.
			AddForce((position - from).normalized * explosionForce * falloff, mode);
		}
		public void MovePosition(Vector3 p) { position = p; }
		public void MoveRotation(Quaternion r) { rotation = r; }
		public bool IsSleeping() { return sleeping; }
		public void Sleep() { linear = angularVelocity = Vector3.zero; sleeping = true; }
		internal bool Dynamic { get { return !isKinematic && !destroyed; } }
		internal Vector3 Free(Vector3 v)
		{
			if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0;
			if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0;
			if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0;
			return v;
		}
	}

	public class Collider : Component
	{
		bool isEnabled = true;
		public bool enabled { get { return isEnabled; } set { isEnabled = value; } }
		public bool isTrigger;
		public PhysicMaterial material;
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent) { Rigidbody r = t.GetComponent<Rigidbody>(); if (r != null) return r; }
				return null;
			}
		}
		// Empty while the collider is disabled or its object inactive, as Unity documents.
		public Bounds bounds { get { return enabled && gameObject.activeInHierarchy ? Shape : new Bounds(); } }
		internal virtual Bounds Shape { get { return new Bounds(transform.position, Vector3.zero); } }
		// Spheres and capsules are a segment (a point for a sphere) grown by a radius; boxes are their bounds.
		internal virtual bool Round(out Vector3 p0, out Vector3 p1, out float r) { p0 = p1 = Vector3.zero; r = 0; return false; }
		internal static Bounds BoxBounds(Transform t, Vector3 center, Vector3 size)
		{
			var b = new Bounds(t.TransformPoint(center), Vector3.zero);
			for (int i = 0; i < 8; i++)
				b.Encapsulate(t.TransformPoint(center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1))));
			return b;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;
		internal override Bounds Shape { get { return BoxBounds(transform, center, size); } }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		internal override bool Round(out Vector3 p0, out Vector3 p1, out float r)
		{
			Vector3 s = transform.lossyScale;
			p0 = p1 = transform.TransformPoint(center);
			r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
			return true;
		}
		internal override Bounds Shape { get { Vector3 p, q; float r; Round(out p, out q, out r); return new Bounds(p, Vector3.one * r * 2); } }
	}

	// Upright along the object's up axis, as the knight's and the NPCs' are.
	public class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f, height = 2f;
		internal override bool Round(out Vector3 p0, out Vector3 p1, out float r)
		{
			Vector3 s = transform.lossyScale;
			r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.z));
			Vector3 c = transform.TransformPoint(center), half = transform.up * Mathf.Max(0, height * Mathf.Abs(s.y) * 0.5f - r);
			p0 = c - half; p1 = c + half;
			return true;
		}
		internal override Bounds Shape { get { return BoxBounds(transform, center, new Vector3(radius * 2, Mathf.Max(height, radius * 2), radius * 2)); } }
	}

	public struct ContactPoint
	{
		public Vector3 point, normal;
		public Collider otherCollider;
	}

	// What a collision message tells one side about the other; normals point from the other side toward this one.
	public class Collision
	{
		public Collider collider;
		public ContactPoint[] contacts;
		public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
		public Transform transform { get { return rigidbody != null ? rigidbody.transform : collider.transform; } }
		public GameObject gameObject { get { return transform.gameObject; } }
	}

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
		public Rigidbody rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }
		public Transform transform { get { return collider == null ? null : rigidbody != null ? rigidbody.transform : collider.transform; } }
	}

	public struct JointLimits { public float min, max; }

	[RequireComponent(typeof(Rigidbody))]
	public class Joint : Component
	{
		Rigidbody connected;
		public Vector3 axis = Vector3.right;
		internal Vector3 offset;
		internal Quaternion relativeRotation;
		internal bool placed;
		internal Rigidbody placedTo;
		public Rigidbody connectedBody { get { return connected; } set { connected = value; placed = false; } }
	}
	/// <summary>
	/// limits and the inherited axis are read nowhere here: the body keeps its offset and may turn
	/// any way. Unity's hinge turns only about its axis, and within its limits when they are
	/// enabled.
	/// </summary>
	public class HingeJoint : Joint { public JointLimits limits; }
	public class FixedJoint : Joint { }
	/// <summary>
	/// spring, minDistance and maxDistance are read nowhere: the body is held rigidly at its
	/// offset. Unity's spring joint lets the distance stretch and pulls back with the spring force.
	/// </summary>
	public class SpringJoint : Joint { public float spring = 2f, minDistance, maxDistance; }

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		const int DefaultRaycastLayers = ~(1 << 2);
		// Solid pairs this close count as touching (Unity's contact offset); shallower vertical overlaps than Slop
		// between boxes are floors and ceilings, so a box sliding over the seam of two floor boxes is not stopped.
		const float Skin = 0.01f, Slop = 0.05f, Friction = 0.6f;
		static readonly HashSet<Tuple<Collider, Collider>> ignored = new HashSet<Tuple<Collider, Collider>>();
		class Touch { public bool trigger; public int order; }
		static Dictionary<Tuple<Collider, Collider>, Touch> touching = new Dictionary<Tuple<Collider, Collider>, Touch>();
		static Dictionary<Rigidbody, Vector3> lastPositions = new Dictionary<Rigidbody, Vector3>();
		static int touchCount;

		public static void IgnoreCollision(Collider a, Collider b)
		{
			ignored.Add(Tuple.Create(a, b));
			ignored.Add(Tuple.Create(b, a));
		}

		static List<Collider> Colliders()
		{
			var list = new List<Collider>();
			foreach (GameObject go in Engine.Live())
				foreach (Component c in go.components) if (c is Collider && ((Collider)c).enabled && !c.destroyed) list.Add((Collider)c);
			return list;
		}
		static int Depth(Component c) { int d = 0; for (Transform t = c.transform.parent; t != null; t = t.parent) d++; return d; }
		static float InvMass(Rigidbody r) { return r != null && r.Dynamic ? 1f / Mathf.Max(r.mass, 1e-4f) : 0f; }
		static Vector3 Motion(Rigidbody r) { return r == null ? Vector3.zero : r.Dynamic ? r.velocity : r.motion; }

		// One fixed step: bodies move, joints hold, contacts are found, solved and reported, joints hold again.
		internal static void Step()
		{
			float dt = Time.fixedDeltaTime;
			ignored.RemoveWhere(p => p.Item1.destroyed || p.Item2.destroyed);
			// Parents first, so that a body below another in the hierarchy ends where its own motion takes it.
			Rigidbody[] bodies = Engine.Live().SelectMany(g => g.GetComponents<Rigidbody>()).OrderBy(Depth).ToArray();
			foreach (Rigidbody rb in bodies)
			{
				Vector3 last;
				rb.motion = lastPositions.TryGetValue(rb, out last) ? (rb.position - last) / dt : Vector3.zero;
			}
			var moves = new List<KeyValuePair<Rigidbody, Vector3>>();
			foreach (Rigidbody rb in bodies)
			{
				if (!rb.Dynamic || rb.sleeping) { rb.force = rb.torque = Vector3.zero; continue; }
				Vector3 v = rb.velocity + rb.force * dt;
				if (rb.useGravity) v += gravity * dt;
				v = rb.Free(v * (1f / (1f + rb.drag * dt)));
				rb.velocity = v;
				rb.force = Vector3.zero;
				moves.Add(new KeyValuePair<Rigidbody, Vector3>(rb, rb.position + v * dt));
				// Rotation stops only when all three FreezeRotation flags are set, and a single
				// axis flag is ignored here. Unity freezes each flagged axis on its own.
				bool frozen = rb.freezeRotation || (rb.constraints & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation;
				Vector3 w = frozen ? Vector3.zero : (rb.angularVelocity + rb.torque * dt) * (1f / (1f + rb.angularDrag * dt));
				if (w.magnitude > rb.maxAngularVelocity) w = w.normalized * rb.maxAngularVelocity;
				rb.angularVelocity = w;
				rb.torque = Vector3.zero;
				if (w != Vector3.zero) rb.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w) * rb.rotation;
			}
			foreach (var m in moves) m.Key.position = m.Value;
			HoldJoints();
			Contacts();
			HoldJoints();
			lastPositions = bodies.Where(b => !b.destroyed).ToDictionary(b => b, b => b.position);
		}

		// Each joint keeps its body where it was against the connected body (or the world) when connected;
		// two moving bodies share the correction by mass and move on together. A sleeping body on a still one stays asleep.
		static void HoldJoints()
		{
			foreach (Joint j in Engine.Live().SelectMany(g => g.GetComponents<Joint>()).ToArray())
			{
				Rigidbody a = j.GetComponent<Rigidbody>(), b = j.connectedBody == null ? null : j.connectedBody;
				if (a == null || (a.sleeping && (b == null || b.sleeping || (!b.Dynamic && b.motion == Vector3.zero)))) continue;
				if (!j.placed || !ReferenceEquals(b, j.placedTo))
				{
					j.placed = true;
					j.placedTo = b;
					j.offset = b == null ? a.position : b.transform.InverseTransformPoint(a.position);
					j.relativeRotation = b == null ? a.rotation : Quaternion.Inverse(b.rotation) * a.rotation;
				}
				float ia = InvMass(a), ib = InvMass(b);
				if (ia + ib == 0) continue;
				Vector3 error = (b == null ? j.offset : b.transform.TransformPoint(j.offset)) - a.position;
				Vector3 pa = a.position + error * (ia / (ia + ib)), pb = b == null ? Vector3.zero : b.position - error * (ib / (ia + ib));
				Vector3 v = ib == 0 ? Motion(b) : ia == 0 ? Motion(a) : (a.velocity * a.mass + b.velocity * b.mass) / (a.mass + b.mass);
				bool bFirst = b != null && Depth(b) < Depth(a);
				if (bFirst && ib > 0) b.position = pb;
				if (ia > 0) { a.position = pa; a.velocity = v; }
				if (!bFirst && ib > 0) b.position = pb;
				if (ib > 0) b.velocity = v;
				if (j is FixedJoint && ia > 0) a.rotation = b == null ? j.relativeRotation : b.rotation * j.relativeRotation;
				else if (j is FixedJoint && ib > 0) b.rotation = a.rotation * Quaternion.Inverse(j.relativeRotation);
			}
		}

		// Triggers meet anything with a body; solid pairs need a moving (non-kinematic) body on one side.
		// Messages go out in the order the pairs first touched; leaving is told only while both colliders still take part.
		static bool Jointed(Rigidbody a, Rigidbody b) { return a != null && b != null && a.GetComponents<Joint>().Any(j => j.connectedBody == b); }

		static void Contacts()
		{
			List<Collider> all = Colliders();
			var now = new Dictionary<Tuple<Collider, Collider>, Touch>();
			var messages = new List<KeyValuePair<int, Action>>();
			for (int i = 0; i < all.Count; i++)
				for (int k = i + 1; k < all.Count; k++)
				{
					Collider a = all[i], b = all[k];
					Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
					if ((ra == null && rb == null) || ra == rb || ignored.Contains(Tuple.Create(a, b))) continue;
					bool trigger = a.isTrigger || b.isTrigger;
					if (!trigger && InvMass(ra) + InvMass(rb) == 0) continue;
					if (!trigger && (Jointed(ra, rb) || Jointed(rb, ra))) continue; // bodies a joint connects do not collide
					Bounds x = a.bounds, y = b.bounds;
					Vector3 gap = Vector3.Max(x.min, y.min) - Vector3.Min(x.max, y.max);
					if (Mathf.Max(gap.x, Mathf.Max(gap.y, gap.z)) >= Skin) continue;
					Vector3 normal, point;
					float depth = Overlap(a, b, out normal, out point);
					if (trigger ? depth <= 0 : depth <= -Skin) continue;
					var key = Tuple.Create(a, b);
					Touch was;
					touching.TryGetValue(key, out was);
					var touch = now[key] = new Touch { trigger = trigger, order = was != null ? was.order : ++touchCount };
					if (!trigger && depth > 0) Solve(ra, rb, normal, depth);
					string phase = was != null ? "Stay" : "Enter";
					messages.Add(new KeyValuePair<int, Action>(touch.order, () => Report(a, b, trigger, phase, normal, point)));
				}
			var taking = new HashSet<Collider>(all);
			foreach (var pair in touching)
				if (!now.ContainsKey(pair.Key) && taking.Contains(pair.Key.Item1) && taking.Contains(pair.Key.Item2))
				{
					Collider a = pair.Key.Item1, b = pair.Key.Item2;
					bool trigger = pair.Value.trigger;
					messages.Add(new KeyValuePair<int, Action>(pair.Value.order, () => Report(a, b, trigger, "Exit", Vector3.zero, a.transform.position)));
				}
			touching = now;
			foreach (var m in messages.OrderBy(m => m.Key)) m.Value();
		}

		// normal points from b toward a: each moving side is pushed out by its share and loses its speed into the other,
		// and sliding on what it rests on (a contact facing up or down, not a wall) loses at most Friction times that push
		// (Unity's default material).
		// A sleeping side that nothing moves into is left alone: such a contact wakes neither.
		static void Solve(Rigidbody ra, Rigidbody rb, Vector3 normal, float depth)
		{
			float ia = InvMass(ra), ib = InvMass(rb);
			Vector3 relative = Motion(ra) - Motion(rb);
			float into = Vector3.Dot(relative, normal);
			if (into >= 0 && ((ra != null && ra.sleeping) || (rb != null && rb.sleeping))) return;
			float impulse = into < 0 ? -into / (ia + ib) : 0;
			Vector3 slide = relative - normal * into;
			Vector3 grip = slide.sqrMagnitude > 0 && Mathf.Abs(normal.y) > 0.7f ? slide.normalized * Mathf.Min(slide.magnitude / (ia + ib), Friction * impulse) : Vector3.zero;
			if (ia > 0) Push(ra, normal, depth * ia / (ia + ib), normal * impulse * ia - grip * ia);
			if (ib > 0) Push(rb, -normal, depth * ib / (ia + ib), -normal * impulse * ib + grip * ib);
		}
		static void Push(Rigidbody r, Vector3 normal, float depth, Vector3 change)
		{
			r.position += r.Free(normal * depth);
			r.velocity += r.Free(change);
		}

		static void Report(Collider a, Collider b, bool trigger, string phase, Vector3 normal, Vector3 point)
		{
			if (trigger)
			{
				Deliver(a, "OnTrigger" + phase, b);
				Deliver(b, "OnTrigger" + phase, a);
				return;
			}
			Deliver(a, "OnCollision" + phase, MakeCollision(b, normal, point));
			Deliver(b, "OnCollision" + phase, MakeCollision(a, -normal, point));
		}
		static Collision MakeCollision(Collider other, Vector3 normal, Vector3 point)
		{
			return new Collision { collider = other, contacts = new[] { new ContactPoint { point = point, normal = normal, otherCollider = other } } };
		}
		// To the collider's object, and to its body's object when that is another one.
		static void Deliver(Collider self, string message, object arg)
		{
			if (self.destroyed) return;
			try
			{
				Engine.Send(self.gameObject, message, arg);
				Rigidbody r = self.attachedRigidbody;
				if (r != null && r.gameObject != self.gameObject) Engine.Send(r.gameObject, message, arg);
			}
			catch (Exception e) { Debug.LogError(e); } // as in Unity, a script's exception is logged and the step goes on
		}

		// Signed distance from p to the collider's surface (negative inside), the outward normal there and the nearest surface point.
		static float Distance(Collider c, Vector3 p, out Vector3 normal, out Vector3 surface)
		{
			Vector3 p0, p1;
			float r;
			if (c.Round(out p0, out p1, out r))
			{
				Vector3 q = OnSegment(p0, p1, p), d = p - q;
				float len = d.magnitude;
				normal = len > 1e-6f ? d / len : Vector3.up;
				surface = q + normal * r;
				return len - r;
			}
			Bounds b = c.bounds;
			Vector3 closest = b.ClosestPoint(p), out_ = p - closest;
			if (out_.sqrMagnitude > 0)
			{
				float len = out_.magnitude;
				normal = out_ / len;
				surface = closest;
				return len;
			}
			float depth = float.MaxValue;
			normal = Vector3.up;
			for (int i = 0; i < 3; i++)
			{
				if (b.max[i] - p[i] < depth) { depth = b.max[i] - p[i]; normal = Vector3.zero; normal[i] = 1; }
				if (p[i] - b.min[i] < depth) { depth = p[i] - b.min[i]; normal = Vector3.zero; normal[i] = -1; }
			}
			surface = p + normal * depth;
			return -depth;
		}
		static Vector3 OnSegment(Vector3 p0, Vector3 p1, Vector3 p)
		{
			Vector3 d = p1 - p0;
			float len2 = d.sqrMagnitude;
			return len2 < 1e-12f ? p0 : p0 + d * Mathf.Clamp01(Vector3.Dot(p - p0, d) / len2);
		}

		// How deep a and b overlap (negative: how far apart), the normal from b toward a and a contact point.
		static float Overlap(Collider a, Collider b, out Vector3 normal, out Vector3 point)
		{
			Vector3 p0, p1;
			float r;
			bool aRound = a.Round(out p0, out p1, out r);
			if (!aRound && !b.Round(out p0, out p1, out r))
			{
				Bounds x = a.bounds, y = b.bounds;
				Vector3 overlap = Vector3.Min(x.max, y.max) - Vector3.Max(x.min, y.min), delta = x.center - y.center;
				int axis = overlap.x <= overlap.y && overlap.x <= overlap.z ? 0 : overlap.y <= overlap.z ? 1 : 2;
				if (overlap[axis] > 0 && overlap.y < Slop) axis = 1;
				normal = Vector3.zero;
				normal[axis] = delta[axis] < 0 ? -1 : 1;
				point = (Vector3.Min(x.max, y.max) + Vector3.Max(x.min, y.min)) * 0.5f;
				return overlap[axis];
			}
			// The round one's segment point nearest the other shape: the distance is convex along the segment.
			Collider round = aRound ? a : b, other = aRound ? b : a;
			float lo = 0, hi = 1;
			for (int i = 0; i < 30 && p0 != p1; i++)
			{
				float m1 = lo + (hi - lo) / 3, m2 = hi - (hi - lo) / 3;
				if (Distance(other, Vector3.Lerp(p0, p1, m1), out normal, out point) < Distance(other, Vector3.Lerp(p0, p1, m2), out normal, out point)) hi = m2; else lo = m1;
			}
			float best = float.MaxValue;
			Vector3 n = Vector3.up;
			point = Vector3.zero;
			foreach (float t in new[] { (lo + hi) / 2, 0, 1 })
			{
				Vector3 tn, tp;
				float d = Distance(other, Vector3.Lerp(p0, p1, t), out tn, out tp);
				if (d < best) { best = d; n = tn; point = tp; }
			}
			normal = aRound ? n : -n;
			return r - best;
		}

		// Queries; triggers are hit too. A shape the ray starts inside (or the sphere starts overlapping) is not hit, as in Unity.
		static bool Cast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hit, float distance, int layerMask)
		{
			hit = new RaycastHit();
			Vector3 dir = direction.normalized;
			float best = distance;
			bool found = false;
			if (dir == Vector3.zero) return false;
			foreach (Collider c in Colliders())
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				Vector3 n, surface;
				float d = Distance(c, origin, out n, out surface) - radius, t = 0;
				if (d < 1e-4f) continue; // a shape the cast starts in or on is not hit
				// March along the ray by the free distance until touching; the distance is convex, so once it grows the ray has passed.
				for (int i = 0; i < 200 && t <= best; i++)
				{
					if (d < 1e-4f)
					{
						best = t; found = true;
						hit = new RaycastHit { distance = t, normal = n, point = surface, collider = c };
						break;
					}
					t += d;
					float was = d;
					d = Distance(c, origin + dir * t, out n, out surface) - radius;
					if (d >= was) break;
				}
			}
			return found;
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance, int layerMask) { return Cast(origin, 0, direction, out hit, distance, layerMask); }
		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hit, float distance, int layerMask) { return Cast(origin, radius, direction, out hit, distance, layerMask); }
		public static bool Linecast(Vector3 start, Vector3 end, int layerMask) { RaycastHit h; return Cast(start, 0, end - start, out h, (end - start).magnitude, layerMask); }
		public static Collider[] OverlapSphere(Vector3 position, float radius)
		{
			Vector3 n, s;
			return Colliders().Where(c => (DefaultRaycastLayers & (1 << c.gameObject.layer)) != 0 && Distance(c, position, out n, out s) <= radius).ToArray();
		}
	}
}
