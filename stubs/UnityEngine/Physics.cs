// Plain stand-in for Unity's engine (UnityEngine), written for this game's scripts; it is not Unity's code.
// Physics, plain: rigidbodies integrate their velocity, colliders are boxes tested for overlap, raycasts hit boxes.
// There is no solver: overlapping bodies are reported (trigger/collision messages), not pushed apart.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
		FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
		FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity;
		public float mass = 1f, maxAngularVelocity = 7f;
		public bool isKinematic;
		public RigidbodyConstraints constraints;
		// Forces wait for the next physics step, as in Unity: velocity reads the last step's value till then.
		Vector3 velocityChange, angularVelocityChange;

		// The body's pose is its transform's pose.
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
		/// <summary>
		/// Unity derives the center of mass from the attached colliders unless it is set; this stub
		/// always gives the transform's position, so AddForceAtPosition measures its lever arm from
		/// the pivot.
		/// </summary>
		public Vector3 worldCenterOfMass { get { return transform.position; } }

		/// <summary>
		/// Unity applies MovePosition and MoveRotation during the next physics step, interpolated
		/// for kinematic bodies; here the transform jumps at once.
		/// </summary>
		public void MovePosition(Vector3 position) { transform.position = position; }
		public void MoveRotation(Quaternion rot) { transform.rotation = rot; }

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			if (!isKinematic) velocityChange += Change(force, mode);
		}

		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
		{
			if (!isKinematic) angularVelocityChange += Change(torque, mode);
		}

		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
		{
			AddForce(force, mode);
			AddTorque(Vector3.Cross(position - worldCenterOfMass, force), mode);
		}

		// The mass stands in for the inertia too.
		Vector3 Change(Vector3 f, ForceMode mode)
		{
			switch (mode)
			{
				case ForceMode.Force: return f * (Time.fixedDeltaTime / mass);
				case ForceMode.Acceleration: return f * Time.fixedDeltaTime;
				case ForceMode.Impulse: return f / mass;
				default: return f;
			}
		}

		/// <summary>
		/// No gravity is added here, unlike Unity, where a non-kinematic body falls under gravity
		/// by default; a free body keeps its velocity until a force changes it.
		/// </summary>
		internal void Integrate(float dt)
		{
			if (isKinematic) return;
			velocity += velocityChange;
			angularVelocity += angularVelocityChange;
			velocityChange = angularVelocityChange = Vector3.zero;
			if (angularVelocity.magnitude > maxAngularVelocity) angularVelocity = angularVelocity.normalized * maxAngularVelocity;
			RigidbodyConstraints c = constraints;
			if ((c & RigidbodyConstraints.FreezePositionX) != 0) velocity.x = 0;
			if ((c & RigidbodyConstraints.FreezePositionY) != 0) velocity.y = 0;
			if ((c & RigidbodyConstraints.FreezePositionZ) != 0) velocity.z = 0;
			if ((c & RigidbodyConstraints.FreezeRotationX) != 0) angularVelocity.x = 0;
			if ((c & RigidbodyConstraints.FreezeRotationY) != 0) angularVelocity.y = 0;
			if ((c & RigidbodyConstraints.FreezeRotationZ) != 0) angularVelocity.z = 0;
			Transform t = transform;
			t.position += velocity * dt;
			float spin = angularVelocity.magnitude;
			if (spin > 0) t.rotation = Quaternion.AngleAxis(spin * dt * Mathf.Rad2Deg, angularVelocity / spin) * t.rotation;
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		// The body on this object or the nearest parent.
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parentT)
				{
					Rigidbody r = t.go.GetComponent<Rigidbody>();
					if (r != null) return r;
				}
				return null;
			}
		}

		// Local box (a unit box unless the collider says otherwise), scaled and placed by the transform.
		internal virtual void Box(out Vector3 center, out Vector3 size) { center = Vector3.zero; size = Vector3.one; }

		internal void Bounds(out Vector3 min, out Vector3 max)
		{
			Vector3 c, s;
			Box(out c, out s);
			min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
			max = -min;
			Transform t = transform;
			for (int i = 0; i < 8; i++)
			{
				Vector3 corner = c + Vector3.Scale(s * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
				Vector3 p = t.TransformPoint(corner);
				for (int k = 0; k < 3; k++) { min[k] = Math.Min(min[k], p[k]); max[k] = Math.Max(max[k], p[k]); }
			}
		}

		// Ray against the box in its own space; distances stay world distances (the mapping is affine).
		internal bool Cast(Ray ray, float maxDistance, out float distance, out Vector3 normal)
		{
			distance = 0;
			normal = Vector3.zero;
			Vector3 c, s;
			Box(out c, out s);
			Transform t = transform;
			Vector3 o = t.InverseTransformPoint(ray.origin);
			Vector3 e = t.InverseTransformPoint(ray.origin + ray.direction) - o;
			float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
			int axis = -1;
			float side = 0;
			for (int k = 0; k < 3; k++)
			{
				float lo = c[k] - Math.Abs(s[k]) * 0.5f, hi = c[k] + Math.Abs(s[k]) * 0.5f;
				if (Math.Abs(e[k]) < 1e-9f)
				{
					if (o[k] < lo || o[k] > hi) return false;
					continue;
				}
				float t1 = (lo - o[k]) / e[k], t2 = (hi - o[k]) / e[k], face = -1;
				if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; face = 1; }
				if (t1 > enter) { enter = t1; axis = k; side = face; }
				exit = Math.Min(exit, t2);
			}
			if (axis < 0 || enter > exit || enter < 0 || enter > maxDistance) return false;
			Vector3 local = Vector3.zero;
			local[axis] = side;
			distance = enter;
			normal = (t.rotation * local).normalized;
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		internal override void Box(out Vector3 c, out Vector3 s) { c = center; s = size; }
	}

	/// <summary>
	/// Unity tests a MeshCollider against its mesh; this one has no mesh and collides as the
	/// inherited unit box scaled by its transform.
	/// </summary>
	public class MeshCollider : Collider { }

	public struct ContactPoint
	{
		internal Vector3 p, n;
		internal Collider self, other;

		public Vector3 point { get { return p; } }
		public Vector3 normal { get { return n; } }
		public Collider thisCollider { get { return self; } }
		public Collider otherCollider { get { return other; } }
	}

	// What a script's OnCollisionEnter/Stay gets: the other collider, its body and the contact.
	public class Collision
	{
		internal Collider other;
		internal Rigidbody body;
		internal ContactPoint[] points;

		public Collider collider { get { return other; } }
		public Rigidbody rigidbody { get { return body; } }
		public GameObject gameObject { get { return body != null ? body.gameObject : other.gameObject; } }
		public Transform transform { get { return gameObject.transform; } }
		public ContactPoint[] contacts { get { return points; } }
	}

	public struct RaycastHit
	{
		Vector3 p, n;
		float d;
		Collider c;

		internal RaycastHit(Collider collider, Vector3 point, Vector3 normal, float distance) { c = collider; p = point; n = normal; d = distance; }

		public Vector3 point { get { return p; } }
		public Vector3 normal { get { return n; } }
		public float distance { get { return d; } }
		public Collider collider { get { return c; } }
		public Rigidbody rigidbody { get { return c != null ? c.attachedRigidbody : null; } }

		public Transform transform
		{
			get
			{
				Rigidbody r = rigidbody;
				return r != null ? r.transform : c != null ? c.transform : null;
			}
		}
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);

		static HashSet<long> touching = new HashSet<long>();
		static readonly HashSet<long> ignored = new HashSet<long>();

		sealed class Body
		{
			internal Collider col;
			internal Rigidbody rb;
			internal Vector3 min, max;
		}

		static long Key(Collider a, Collider b)
		{
			int x = Math.Min(a.id, b.id), y = Math.Max(a.id, b.id);
			return ((long)x << 32) | (uint)y;
		}

		internal static void ResetState()
		{
			touching.Clear();
			ignored.Clear();
		}

		public static void IgnoreCollision(Collider collider1, Collider collider2) { IgnoreCollision(collider1, collider2, true); }

		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore)
		{
			if (collider1 == null || collider2 == null) return;
			if (ignore) ignored.Add(Key(collider1, collider2));
			else ignored.Remove(Key(collider1, collider2));
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, Mathf.Infinity, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { return Raycast(ray, out hitInfo, distance, DefaultRaycastLayers); }

		// The nearest enabled collider of an active object on a layer in the mask.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			float best = distance;
			foreach (GameObject g in Engine.gameObjects.ToArray())
			{
				if (((1 << g.layer) & layerMask) == 0 || !Engine.LiveActive(g)) continue;
				foreach (Component c in g.comps)
				{
					Collider col = c as Collider;
					float d;
					Vector3 n;
					if (ReferenceEquals(col, null) || col.dead || !col.enabled || !col.Cast(ray, best, out d, out n)) continue;
					best = d;
					found = true;
					hitInfo = new RaycastHit(col, ray.GetPoint(d), n, d);
				}
			}
			return found;
		}

		// One fixed step: integrate the free bodies, then report each overlapping pair (at least one body)
		// as Enter the first step and Stay after.
		internal static void Simulate(float dt)
		{
			List<Body> bodies = new List<Body>();
			GameObject[] all = Engine.gameObjects.ToArray();
			foreach (GameObject g in all)
				if (Engine.LiveActive(g))
					foreach (Component c in g.comps)
						if (c is Rigidbody && !c.dead) ((Rigidbody)c).Integrate(dt);
			foreach (GameObject g in all)
			{
				if (!Engine.LiveActive(g)) continue;
				foreach (Component c in g.comps)
				{
					Collider col = c as Collider;
					if (ReferenceEquals(col, null) || col.dead || !col.enabled) continue;
					Body b = new Body();
					b.col = col;
					b.rb = col.attachedRigidbody;
					col.Bounds(out b.min, out b.max);
					bodies.Add(b);
				}
			}
			HashSet<long> now = new HashSet<long>();
			List<Body[]> pairs = new List<Body[]>();
			List<bool> stays = new List<bool>();
			for (int i = 0; i < bodies.Count; i++)
				for (int j = i + 1; j < bodies.Count; j++)
				{
					Body a = bodies[i], b = bodies[j];
					// A pair of kinematic bodies, or a kinematic body against a static collider,
					// still gets collision messages here; Unity sends such pairs only trigger
					// messages.
					if (a.rb == null && b.rb == null) continue;
					if (ReferenceEquals(a.rb, b.rb)) continue;
					// The test uses world axis-aligned bounds, so a rotated box overlaps over its
					// whole enclosing box, where Unity tests the rotated shape itself.
					if (!(a.max.x > b.min.x && b.max.x > a.min.x && a.max.y > b.min.y && b.max.y > a.min.y && a.max.z > b.min.z && b.max.z > a.min.z)) continue;
					long key = Key(a.col, b.col);
					if (ignored.Contains(key)) continue;
					now.Add(key);
					pairs.Add(new[] { a, b });
					stays.Add(touching.Contains(key));
				}
			// A pair that stops overlapping just drops out of the set: no OnCollisionExit or
			// OnTriggerExit is sent, unlike Unity.
			touching = now;
			for (int i = 0; i < pairs.Count; i++)
			{
				Body a = pairs[i][0], b = pairs[i][1];
				bool trigger = a.col.isTrigger || b.col.isTrigger;
				Notify(a, b, trigger, stays[i]);
				Notify(b, a, trigger, stays[i]);
			}
		}

		static void Notify(Body self, Body other, bool trigger, bool stay)
		{
			if (self.col.dead || other.col.dead || !self.col.enabled || !other.col.enabled) return;
			object arg = other.col;
			if (!trigger)
			{
				// normal along the axis of least overlap, pointing toward the receiver
				int axis = 0;
				float least = float.MaxValue;
				Vector3 point = Vector3.zero;
				for (int k = 0; k < 3; k++)
				{
					float lo = Math.Max(self.min[k], other.min[k]), hi = Math.Min(self.max[k], other.max[k]);
					point[k] = (lo + hi) * 0.5f;
					if (hi - lo < least) { least = hi - lo; axis = k; }
				}
				Vector3 normal = Vector3.zero;
				normal[axis] = self.min[axis] + self.max[axis] >= other.min[axis] + other.max[axis] ? 1 : -1;
				ContactPoint contact = new ContactPoint();
				contact.p = point;
				contact.n = normal;
				contact.self = self.col;
				contact.other = other.col;
				Collision collision = new Collision();
				collision.other = other.col;
				collision.body = other.rb;
				collision.points = new[] { contact };
				arg = collision;
			}
			Send(self.col.go, trigger, stay, arg);
			if (self.rb != null && !ReferenceEquals(self.rb.go, self.col.go)) Send(self.rb.go, trigger, stay, arg);
		}

		static void Send(GameObject g, bool trigger, bool stay, object arg)
		{
			if (!Engine.LiveActive(g)) return;
			foreach (Component c in g.comps.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (ReferenceEquals(b, null) || b.dead || !b.awoken) continue;
				Engine.Messages m = Engine.Msgs(b);
				Engine.Handler h = trigger ? (stay ? m.TriggerStay : m.TriggerEnter) : (stay ? m.CollisionStay : m.CollisionEnter);
				if (h != null) h.Invoke(b, arg);
			}
		}
	}
}
