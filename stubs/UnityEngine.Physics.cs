// Stand-in for Unity's physics (UnityEngine): a plain engine of boxes and spheres. Bodies integrate each
// fixed step, overlapping pairs get trigger and collision messages, solid contacts push dynamic bodies out,
// joints hold their body at its offset from the connected one. Written from the game's callers and Unity's docs.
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

	public class PhysicMaterial : Object
	{
		public float dynamicFriction = 0.6f, staticFriction = 0.6f, bounciness;
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity;
		public float mass = 1f, drag, angularDrag = 0.05f, sleepVelocity = 0.14f, maxAngularVelocity = 7f;
		public bool useGravity = true, isKinematic, freezeRotation, detectCollisions = true;
		public RigidbodyConstraints constraints;
		public RigidbodyInterpolation interpolation;
		internal Vector3 force, torque;
		internal bool sleeping;
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
		public void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z)); }
		public void AddForce(float x, float y, float z, ForceMode mode) { AddForce(new Vector3(x, y, z), mode); }
		public void AddForce(Vector3 f) { AddForce(f, ForceMode.Force); }
		public void AddForce(Vector3 f, ForceMode mode)
		{
			sleeping = false;
			switch (mode)
			{
				case ForceMode.Force: force += f / mass; break;
				case ForceMode.Acceleration: force += f; break;
				case ForceMode.Impulse: velocity += f / mass; break;
				default: velocity += f; break;
			}
		}
		public void AddTorque(float x, float y, float z) { AddTorque(new Vector3(x, y, z)); }
		public void AddTorque(Vector3 t) { AddTorque(t, ForceMode.Force); }
		public void AddTorque(Vector3 t, ForceMode mode)
		{
			sleeping = false;
			if (mode == ForceMode.Force || mode == ForceMode.Acceleration) torque += mode == ForceMode.Force ? t / mass : t;
			else angularVelocity += mode == ForceMode.Impulse ? t / mass : t;
		}
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius) { AddExplosionForce(explosionForce, explosionPosition, explosionRadius, 0f, ForceMode.Force); }
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier) { AddExplosionForce(explosionForce, explosionPosition, explosionRadius, upwardsModifier, ForceMode.Force); }
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode)
		{
			Vector3 from = explosionPosition - Vector3.up * upwardsModifier;
			Vector3 dir = position - from;
			float falloff = explosionRadius > 0 ? Mathf.Clamp01(1f - (position - explosionPosition).magnitude / explosionRadius) : 1f;
			AddForce(dir.normalized * explosionForce * falloff, mode);
		}
		public void MovePosition(Vector3 p) { position = p; }
		public void MoveRotation(Quaternion r) { rotation = r; }
		public bool IsSleeping() { return sleeping; }
		public void Sleep() { sleeping = true; velocity = angularVelocity = Vector3.zero; }
		public void WakeUp() { sleeping = false; }
	}

	public class Collider : Component
	{
		bool isEnabled = true;
		public bool enabled { get { return isEnabled; } set { isEnabled = value; } }
		public bool isTrigger;
		public PhysicMaterial material, sharedMaterial;
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent) { Rigidbody r = t.GetComponent<Rigidbody>(); if (r != null) return r; }
				return null;
			}
		}
		internal virtual Vector3 Center { get { return transform.position; } }
		internal virtual float Radius { get { return -1f; } }
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
		internal static Bounds BoxBounds(Transform t, Vector3 center, Vector3 size)
		{
			var b = new Bounds(t.TransformPoint(center), Vector3.zero);
			for (int i = 0; i < 8; i++)
				b.Encapsulate(t.TransformPoint(center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1))));
			return b;
		}
		internal static float MaxAbs(Vector3 v) { return Mathf.Max(Mathf.Abs(v.x), Mathf.Max(Mathf.Abs(v.y), Mathf.Abs(v.z))); }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;
		public override Bounds bounds { get { return BoxBounds(transform, center, size); } }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		internal override Vector3 Center { get { return transform.TransformPoint(center); } }
		internal override float Radius { get { return radius * MaxAbs(transform.lossyScale); } }
		public override Bounds bounds { get { return new Bounds(Center, Vector3.one * Radius * 2); } }
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f, height = 2f;
		public int direction = 1;
		public override Bounds bounds
		{
			get
			{
				Vector3 size = Vector3.one * radius * 2;
				size[direction] = Mathf.Max(height, radius * 2);
				return BoxBounds(transform, center, size);
			}
		}
	}

	public class MeshCollider : Collider
	{
		public override Bounds bounds
		{
			get { MeshFilter f = GetComponent<MeshFilter>(); return BoxBounds(transform, f != null && f.mesh != null ? f.mesh.bounds.center : Vector3.zero, f != null && f.mesh != null ? f.mesh.bounds.size : Vector3.one); }
		}
	}

	public struct ContactPoint
	{
		public Vector3 point, normal;
		public Collider thisCollider, otherCollider;
	}

	public class Collision
	{
		public Collider collider;
		public ContactPoint[] contacts;
		public Vector3 relativeVelocity;
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
		public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
	}

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
		public Rigidbody rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public struct JointLimits { public float min, max, minBounce, maxBounce; }

	public class Joint : Component
	{
		Rigidbody connected;
		public Vector3 axis = Vector3.right, anchor;
		public float breakForce = Mathf.Infinity;
		internal Vector3 offset;
		internal Quaternion relativeRotation;
		internal bool placed;
		public Rigidbody connectedBody { get { return connected; } set { connected = value; placed = false; } }
	}
	public class HingeJoint : Joint { public JointLimits limits; public bool useLimits; }
	public class FixedJoint : Joint { }
	public class SpringJoint : Joint { public float spring = 2f, damper = 0.2f, minDistance, maxDistance; }

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		public const int DefaultRaycastLayers = ~4;
		static readonly HashSet<Tuple<Collider, Collider>> ignored = new HashSet<Tuple<Collider, Collider>>();
		static Dictionary<Tuple<Collider, Collider>, bool> touching = new Dictionary<Tuple<Collider, Collider>, bool>();

		public static void IgnoreCollision(Collider a, Collider b) { IgnoreCollision(a, b, true); }
		public static void IgnoreCollision(Collider a, Collider b, bool ignore)
		{
			if (ignore) { ignored.Add(Tuple.Create(a, b)); ignored.Add(Tuple.Create(b, a)); }
			else { ignored.Remove(Tuple.Create(a, b)); ignored.Remove(Tuple.Create(b, a)); }
		}

		static List<Collider> Colliders()
		{
			var list = new List<Collider>();
			foreach (GameObject go in Engine.Live())
				foreach (Component c in go.components) if (c is Collider && ((Collider)c).enabled && !c.destroyed) list.Add((Collider)c);
			return list;
		}

		// One fixed step: bodies move, then contacts are found, reported and solved, then joints hold.
		internal static void Step()
		{
			float dt = Time.fixedDeltaTime;
			var bodies = Engine.Live().SelectMany(g => g.GetComponents<Rigidbody>()).ToArray();
			foreach (Rigidbody rb in bodies)
			{
				if (rb.isKinematic || rb.sleeping) { rb.force = rb.torque = Vector3.zero; continue; }
				Vector3 v = rb.velocity + rb.force * dt;
				if (rb.useGravity) v += gravity * dt;
				v *= 1f / (1f + rb.drag * dt);
				if ((rb.constraints & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0;
				if ((rb.constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0;
				if ((rb.constraints & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0;
				rb.velocity = v;
				rb.position += v * dt;
				rb.force = Vector3.zero;
				if (rb.freezeRotation) rb.angularVelocity = Vector3.zero;
				else
				{
					rb.angularVelocity = (rb.angularVelocity + rb.torque * dt) * (1f / (1f + rb.angularDrag * dt));
					if (rb.angularVelocity.magnitude > rb.maxAngularVelocity) rb.angularVelocity = rb.angularVelocity.normalized * rb.maxAngularVelocity;
					if (rb.angularVelocity != Vector3.zero)
						rb.rotation = Quaternion.AngleAxis(rb.angularVelocity.magnitude * dt * Mathf.Rad2Deg, rb.angularVelocity) * rb.rotation;
				}
				rb.torque = Vector3.zero;
			}
			HoldJoints();
			Contacts();
			HoldJoints();
		}

		static void HoldJoints()
		{
			foreach (Joint j in Engine.Live().SelectMany(g => g.GetComponents<Joint>()).ToArray())
			{
				Rigidbody rb = j.GetComponent<Rigidbody>();
				if (rb == null) continue;
				Transform other = j.connectedBody == null ? null : j.connectedBody.transform;
				if (!j.placed)
				{
					j.placed = true;
					j.offset = other == null ? rb.position : other.InverseTransformPoint(rb.position);
					j.relativeRotation = other == null ? rb.rotation : Quaternion.Inverse(other.rotation) * rb.rotation;
				}
				Vector3 target = other == null ? j.offset : other.TransformPoint(j.offset);
				var spring = j as SpringJoint;
				if (spring != null && other != null)
				{
					Vector3 anchorPoint = other.position;
					Vector3 d = rb.position - anchorPoint;
					float rest = (target - anchorPoint).magnitude;
					float max = Mathf.Max(rest, spring.maxDistance);
					if (d.magnitude > max) target = anchorPoint + d.normalized * max; else target = rb.position;
				}
				rb.position = target;
				if (j is FixedJoint) rb.rotation = other == null ? j.relativeRotation : other.rotation * j.relativeRotation;
				if (!rb.isKinematic) rb.velocity = j.connectedBody == null ? Vector3.zero : j.connectedBody.velocity;
			}
		}

		static void Contacts()
		{
			List<Collider> all = Colliders();
			var now = new Dictionary<Tuple<Collider, Collider>, bool>();
			var messages = new List<Action>();
			for (int i = 0; i < all.Count; i++)
				for (int k = i + 1; k < all.Count; k++)
				{
					Collider a = all[i], b = all[k];
					Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
					if ((ra == null && rb == null) || (ra != null && ra == rb) || ignored.Contains(Tuple.Create(a, b))) continue;
					if ((ra != null && !ra.detectCollisions) || (rb != null && !rb.detectCollisions)) continue;
					Vector3 normal, point;
					float depth;
					if (!Overlap(a, b, out normal, out depth, out point)) continue;
					var key = Tuple.Create(a, b);
					bool trigger = a.isTrigger || b.isTrigger;
					now[key] = trigger;
					bool was = touching.ContainsKey(key);
					if (!trigger) Solve(a, b, ra, rb, normal, depth);
					string phase = was ? "Stay" : "Enter";
					messages.Add(() => Report(a, b, trigger, phase, normal, point));
				}
			foreach (var pair in touching)
				if (!now.ContainsKey(pair.Key))
				{
					var key = pair.Key;
					bool trigger = pair.Value;
					messages.Add(() => Report(key.Item1, key.Item2, trigger, "Exit", Vector3.zero, key.Item1.transform.position));
				}
			touching = now;
			foreach (Action m in messages) m();
		}

		// normal points from b toward a
		static void Solve(Collider a, Collider b, Rigidbody ra, Rigidbody rb, Vector3 normal, float depth)
		{
			bool da = ra != null && !ra.isKinematic, db = rb != null && !rb.isKinematic;
			if (!da && !db) return;
			float share = da && db ? 0.5f : 1f;
			if (da) Push(ra, normal, depth * share);
			if (db) Push(rb, -normal, depth * share);
		}
		static void Push(Rigidbody r, Vector3 normal, float depth)
		{
			r.position += normal * depth;
			float into = Vector3.Dot(r.velocity, normal);
			if (into < 0) r.velocity -= normal * into;
			r.sleeping = false;
		}

		static void Report(Collider a, Collider b, bool trigger, string phase, Vector3 normal, Vector3 point)
		{
			if (trigger)
			{
				Deliver(a, "OnTrigger" + phase, b);
				Deliver(b, "OnTrigger" + phase, a);
				return;
			}
			Deliver(a, "OnCollision" + phase, MakeCollision(a, b, normal, point));
			Deliver(b, "OnCollision" + phase, MakeCollision(b, a, -normal, point));
		}
		static Collision MakeCollision(Collider self, Collider other, Vector3 normal, Vector3 point)
		{
			Rigidbody rs = self.attachedRigidbody, ro = other.attachedRigidbody;
			return new Collision
			{
				collider = other,
				contacts = new[] { new ContactPoint { point = point, normal = normal, thisCollider = self, otherCollider = other } },
				relativeVelocity = (ro == null ? Vector3.zero : ro.velocity) - (rs == null ? Vector3.zero : rs.velocity)
			};
		}
		static void Deliver(Collider self, string message, object arg)
		{
			if (self.destroyed) return;
			Engine.Send(self.gameObject, message, arg);
			Rigidbody r = self.attachedRigidbody;
			if (r != null && r.gameObject != self.gameObject) Engine.Send(r.gameObject, message, arg);
		}

		// Shapes: spheres and (axis-aligned) boxes.
		static bool Overlap(Collider a, Collider b, out Vector3 normal, out float depth, out Vector3 point)
		{
			float ra = a.Radius, rb = b.Radius;
			if (ra >= 0 && rb >= 0)
			{
				Vector3 d = a.Center - b.Center;
				float dist = d.magnitude;
				normal = dist > 1e-5f ? d / dist : Vector3.up;
				depth = ra + rb - dist;
				point = b.Center + normal * rb;
				return depth > 0;
			}
			if (ra >= 0 || rb >= 0)
			{
				bool aSphere = ra >= 0;
				Collider s = aSphere ? a : b, box = aSphere ? b : a;
				float r = aSphere ? ra : rb;
				Bounds bb = box.bounds;
				Vector3 c = s.Center, closest = bb.ClosestPoint(c);
				Vector3 d = c - closest;
				float dist = d.magnitude;
				Vector3 n;
				if (dist > 1e-5f) { n = d / dist; depth = r - dist; }
				else { n = BoxAxis(bb, c, out depth); depth += r; }
				point = closest;
				normal = aSphere ? n : -n;
				return depth > 0;
			}
			Bounds x = a.bounds, y = b.bounds;
			Vector3 overlap = Vector3.Min(x.max, y.max) - Vector3.Max(x.min, y.min);
			normal = Vector3.up; depth = 0; point = Vector3.zero;
			if (overlap.x <= 0 || overlap.y <= 0 || overlap.z <= 0) return false;
			Vector3 delta = x.center - y.center;
			if (overlap.x <= overlap.y && overlap.x <= overlap.z) { normal = new Vector3(Mathf.Sign(delta.x), 0, 0); depth = overlap.x; }
			else if (overlap.y <= overlap.z) { normal = new Vector3(0, Mathf.Sign(delta.y), 0); depth = overlap.y; }
			else { normal = new Vector3(0, 0, Mathf.Sign(delta.z)); depth = overlap.z; }
			point = (Vector3.Min(x.max, y.max) + Vector3.Max(x.min, y.min)) * 0.5f;
			return true;
		}
		static Vector3 BoxAxis(Bounds b, Vector3 p, out float depth)
		{
			Vector3 toMax = b.max - p, toMin = p - b.min;
			Vector3 best = Vector3.up; depth = float.MaxValue;
			for (int i = 0; i < 3; i++)
			{
				if (toMax[i] < depth) { depth = toMax[i]; best = Vector3.zero; best[i] = 1; }
				if (toMin[i] < depth) { depth = toMin[i]; best = Vector3.zero; best[i] = -1; }
			}
			return best;
		}

		// Queries; triggers are hit too.
		static bool Cast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hit, float distance, int layerMask)
		{
			hit = new RaycastHit();
			Vector3 dir = direction.normalized;
			float best = distance;
			bool found = false;
			foreach (Collider c in Colliders())
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				float t; Vector3 n;
				bool got = c.Radius >= 0 ? RaySphere(origin, dir, c.Center, c.Radius + radius, out t, out n) : RayBox(origin, dir, c.bounds, radius, out t, out n);
				if (got && t >= 0 && t <= best)
				{
					best = t; found = true;
					hit = new RaycastHit { distance = t, normal = n, point = origin + dir * t - n * radius, collider = c };
				}
			}
			return found;
		}
		static bool RaySphere(Vector3 o, Vector3 d, Vector3 c, float r, out float t, out Vector3 n)
		{
			Vector3 m = o - c;
			float b = Vector3.Dot(m, d), cc = Vector3.Dot(m, m) - r * r;
			t = 0; n = Vector3.up;
			if (cc > 0 && b > 0) return false;
			float disc = b * b - cc;
			if (disc < 0) return false;
			t = Mathf.Max(0, -b - Mathf.Sqrt(disc));
			n = (o + d * t - c).normalized;
			return true;
		}
		static bool RayBox(Vector3 o, Vector3 d, Bounds b, float grow, out float t, out Vector3 n)
		{
			b.Expand(grow * 2);
			float tmin = 0, tmax = float.MaxValue;
			n = Vector3.up; t = 0;
			int axis = -1; float sign = 0;
			for (int i = 0; i < 3; i++)
			{
				if (Mathf.Abs(d[i]) < 1e-8f)
				{
					if (o[i] < b.min[i] || o[i] > b.max[i]) return false;
					continue;
				}
				float t1 = (b.min[i] - o[i]) / d[i], t2 = (b.max[i] - o[i]) / d[i];
				float s = -1;
				if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; s = 1; }
				if (t1 > tmin) { tmin = t1; axis = i; sign = s; }
				tmax = Mathf.Min(tmax, t2);
				if (tmin > tmax) return false;
			}
			t = tmin;
			n = Vector3.zero;
			if (axis >= 0) n[axis] = sign; else n = -d;
			return true;
		}
		public static bool Raycast(Vector3 origin, Vector3 direction) { RaycastHit h; return Cast(origin, 0, direction, out h, Mathf.Infinity, DefaultRaycastLayers); }
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance) { RaycastHit h; return Cast(origin, 0, direction, out h, distance, DefaultRaycastLayers); }
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask) { RaycastHit h; return Cast(origin, 0, direction, out h, distance, layerMask); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit) { return Cast(origin, 0, direction, out hit, Mathf.Infinity, DefaultRaycastLayers); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance) { return Cast(origin, 0, direction, out hit, distance, DefaultRaycastLayers); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance, int layerMask) { return Cast(origin, 0, direction, out hit, distance, layerMask); }
		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hit) { return Cast(origin, radius, direction, out hit, Mathf.Infinity, DefaultRaycastLayers); }
		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hit, float distance) { return Cast(origin, radius, direction, out hit, distance, DefaultRaycastLayers); }
		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hit, float distance, int layerMask) { return Cast(origin, radius, direction, out hit, distance, layerMask); }
		public static bool Linecast(Vector3 start, Vector3 end) { RaycastHit h; return Linecast(start, end, out h, DefaultRaycastLayers); }
		public static bool Linecast(Vector3 start, Vector3 end, int layerMask) { RaycastHit h; return Linecast(start, end, out h, layerMask); }
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hit) { return Linecast(start, end, out hit, DefaultRaycastLayers); }
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hit, int layerMask) { return Cast(start, 0, end - start, out hit, (end - start).magnitude, layerMask); }
		public static Collider[] OverlapSphere(Vector3 position, float radius) { return OverlapSphere(position, radius, DefaultRaycastLayers); }
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			return Colliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0 &&
				(c.Radius >= 0 ? (c.Center - position).magnitude <= c.Radius + radius : (c.bounds.ClosestPoint(position) - position).magnitude <= radius)).ToArray();
		}
	}
}
