// Stand-in for the Unity engine (UnityEngine): a small physics step (rigid bodies, box colliders as world-space boxes,
// trigger/collision enter messages, solid contacts pushed apart), Physics queries and LayerMask.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public enum ForceMode { Force = 0, Acceleration = 5 }

	[Flags]
	public enum RigidbodyConstraints {
		None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
		FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
		FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
	}

	public class Rigidbody : Component {
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public float mass { get; set; } = 1f;
		public bool useGravity { get; set; } = true;
		public bool isKinematic { get; set; }
		public RigidbodyConstraints constraints { get; set; }
		[NonSerialized] internal Vector3 accel;

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
		public void AddForce(Vector3 force, ForceMode mode) {
			accel += mode == ForceMode.Force ? force / mass : force;
		}

		internal void Integrate(float dt) {
			if (isKinematic) { accel = Vector3.zero; return; }
			Vector3 v = velocity + accel * dt;
			if (useGravity) v += Physics.gravity * dt;
			accel = Vector3.zero;
			RigidbodyConstraints c = constraints;
			if ((c & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0;
			if ((c & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0;
			if ((c & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0;
			velocity = v;
			transform.position += v * dt;
			// No angular drag is applied, so a spinning body keeps its speed until a constraint or
			// the cap stops it, unlike Unity, where the default angular drag of 0.05 slows it
			// down.
			Vector3 w = angularVelocity;
			if ((c & RigidbodyConstraints.FreezeRotationX) != 0) w.x = 0;
			if ((c & RigidbodyConstraints.FreezeRotationY) != 0) w.y = 0;
			if ((c & RigidbodyConstraints.FreezeRotationZ) != 0) w.z = 0;
			float len = w.magnitude;
			if (len > Physics.maxAngularVelocity) { w *= Physics.maxAngularVelocity / len; len = Physics.maxAngularVelocity; }
			angularVelocity = w;
			if (len > 0) transform.rotation = Quaternion.AngleAxis(len * dt * Mathf.Rad2Deg, w) * transform.rotation;
		}
	}

	public class Collider : Component {
		static int count;
		[NonSerialized] internal readonly int id = ++count;
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public Rigidbody attachedRigidbody {
			get {
				for (Transform t = transform; t != null; t = t.parent) {
					Rigidbody rb = t.go.GetComponent<Rigidbody>();
					if (rb != null) return rb;
				}
				return null;
			}
		}
		/// <summary>
		/// A collider of any kind is treated as a box, a unit box unless overridden, whereas Unity
		/// tests each collider's own shape.
		/// </summary>
		internal virtual Vector3 boxCenter { get { return Vector3.zero; } }
		internal virtual Vector3 boxSize { get { return Vector3.one; } }
		// World-space axis-aligned box around the (possibly rotated) local box.
		internal void GetBox(out Vector3 min, out Vector3 max) {
			Transform t = transform;
			Vector3 p = t.position, s = t.lossyScale, c = boxCenter, h = boxSize * 0.5f;
			Quaternion r = t.rotation;
			min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
			max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
			for (int i = 0; i < 8; i++) {
				var local = new Vector3(c.x + ((i & 1) == 0 ? -h.x : h.x), c.y + ((i & 2) == 0 ? -h.y : h.y), c.z + ((i & 4) == 0 ? -h.z : h.z));
				Vector3 w = p + r * Vector3.Scale(local, s);
				min = new Vector3(Math.Min(min.x, w.x), Math.Min(min.y, w.y), Math.Min(min.z, w.z));
				max = new Vector3(Math.Max(max.x, w.x), Math.Max(max.y, w.y), Math.Max(max.z, w.z));
			}
		}
	}

	public class BoxCollider : Collider {
		public Vector3 center { get; set; } = Vector3.zero;
		public Vector3 size { get; set; } = Vector3.one;
		internal override Vector3 boxCenter { get { return center; } }
		internal override Vector3 boxSize { get { return size; } }
	}

	public struct ContactPoint {
		public Vector3 point, normal;
		public Collider thisCollider, otherCollider;
	}

	public class Collision {
		public Collider collider;
		public GameObject gameObject;
		public Rigidbody rigidbody;
		public Transform transform;
		public ContactPoint[] contacts;
		public Vector3 relativeVelocity;
	}

	public static class Physics {
		public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
		public static float maxAngularVelocity { get; set; } = 7f;
		static HashSet<long> touching = new HashSet<long>();

		struct Box { public Collider c; public Rigidbody rb; public Vector3 min, max; }

		static List<Box> Boxes() {
			var list = new List<Box>();
			foreach (GameObject g in Engine.objects)
				if (g.live && g.activeInHierarchy)
					foreach (Component c in g.components)
						if (c is Collider col && col.enabled && !col.destroyed) {
							var b = new Box { c = col, rb = col.attachedRigidbody };
							col.GetBox(out b.min, out b.max);
							list.Add(b);
						}
			return list;
		}
		static bool Overlap(Box a, Box b) {
			return a.min.x < b.max.x && b.min.x < a.max.x && a.min.y < b.max.y && b.min.y < a.max.y && a.min.z < b.max.z && b.min.z < a.max.z;
		}

		/// <summary>
		/// Only the enter messages are sent; unlike Unity, nothing is ever sent for
		/// OnCollisionStay, OnCollisionExit, OnTriggerStay or OnTriggerExit.
		/// </summary>
		internal static void Step(float dt) {
			var bodies = new List<Rigidbody>();
			foreach (GameObject g in Engine.objects)
				if (g.live && g.activeInHierarchy)
					foreach (Component c in g.components) if (c is Rigidbody rb && !rb.destroyed) bodies.Add(rb);
			foreach (Rigidbody rb in bodies) rb.Integrate(dt);

			List<Box> boxes = Boxes();
			var now = new HashSet<long>();
			var events = new List<KeyValuePair<Box, Box>>();
			var solid = new List<KeyValuePair<Box, Box>>();
			for (int i = 0; i < boxes.Count; i++)
				for (int j = i + 1; j < boxes.Count; j++) {
					Box a = boxes[i], b = boxes[j];
					if (a.rb == null && b.rb == null || ReferenceEquals(a.rb, b.rb) || !Overlap(a, b)) continue;
					long key = ((long)Math.Min(a.c.id, b.c.id) << 32) | (uint)Math.Max(a.c.id, b.c.id);
					now.Add(key);
					if (!touching.Contains(key)) events.Add(new KeyValuePair<Box, Box>(a, b));
					if (!a.c.isTrigger && !b.c.isTrigger) solid.Add(new KeyValuePair<Box, Box>(a, b));
				}
			touching = now;
			// Contacts are resolved before the messages are sent, as Unity does.
			foreach (var p in solid) Resolve(p.Key, p.Value);
			var kinds = new List<bool>();
			foreach (var e in events) kinds.Add(e.Key.c.isTrigger || e.Value.c.isTrigger);
			for (int i = 0; i < events.Count; i++) {
				Box a = events[i].Key, b = events[i].Value;
				if (kinds[i]) {
					SendTo(a.c, "OnTriggerEnter", b.c);
					SendTo(b.c, "OnTriggerEnter", a.c);
				} else {
					Vector3 n = Normal(a, b);
					var point = new Vector3((Math.Max(a.min.x, b.min.x) + Math.Min(a.max.x, b.max.x)) / 2,
						(Math.Max(a.min.y, b.min.y) + Math.Min(a.max.y, b.max.y)) / 2, (Math.Max(a.min.z, b.min.z) + Math.Min(a.max.z, b.max.z)) / 2);
					SendTo(a.c, "OnCollisionEnter", MakeCollision(a, b, n, point));
					SendTo(b.c, "OnCollisionEnter", MakeCollision(b, a, -n, point));
				}
			}
		}

		// Pushes two solid boxes apart along the axis of least overlap until they just touch, and removes their closing
		// velocity along it: two bodies take their mean velocity, one body against a static collider stops.
		static void Resolve(Box a, Box b) {
			a.c.GetBox(out a.min, out a.max);
			b.c.GetBox(out b.min, out b.max);
			if (!Overlap(a, b)) return;
			Vector3 n = Normal(a, b);
			int axis = n.x != 0 ? 0 : n.y != 0 ? 1 : 2;
			float depth = Math.Abs(Vector3.Dot(n, Overlaps(a, b)));
			bool ma = Movable(a.rb, axis), mb = Movable(b.rb, axis);
			if (!ma && !mb) return;
			float share = ma && mb ? depth / 2 : depth;
			if (ma) a.rb.transform.position += n * share;
			if (mb) b.rb.transform.position -= n * share;
			float va = a.rb != null ? Vector3.Dot(a.rb.velocity, n) : 0, vb = b.rb != null ? Vector3.Dot(b.rb.velocity, n) : 0;
			if (va >= vb) return;
			float target = ma && mb ? (va + vb) / 2 : ma ? vb : va;
			if (ma) a.rb.velocity += n * (target - va);
			if (mb) b.rb.velocity += n * (target - vb);
		}
		static bool Movable(Rigidbody rb, int axis) {
			return rb != null && !rb.isKinematic && ((int)rb.constraints & ((int)RigidbodyConstraints.FreezePositionX << axis)) == 0;
		}

		// How far the two boxes overlap along each axis.
		static Vector3 Overlaps(Box a, Box b) {
			return new Vector3(Math.Min(a.max.x, b.max.x) - Math.Max(a.min.x, b.min.x),
				Math.Min(a.max.y, b.max.y) - Math.Max(a.min.y, b.min.y), Math.Min(a.max.z, b.max.z) - Math.Max(a.min.z, b.min.z));
		}

		// Unit normal along the axis of least overlap, pointing from b toward a.
		static Vector3 Normal(Box a, Box b) {
			Vector3 o = Overlaps(a, b);
			Vector3 d = a.min + a.max - (b.min + b.max);
			if (o.x <= o.y && o.x <= o.z) return new Vector3(d.x < 0 ? -1 : 1, 0, 0);
			if (o.y <= o.z) return new Vector3(0, d.y < 0 ? -1 : 1, 0);
			return new Vector3(0, 0, d.z < 0 ? -1 : 1);
		}
		static Collision MakeCollision(Box self, Box other, Vector3 normal, Vector3 point) {
			Vector3 vs = self.rb != null ? self.rb.velocity : Vector3.zero, vo = other.rb != null ? other.rb.velocity : Vector3.zero;
			return new Collision {
				collider = other.c, gameObject = other.c.gameObject, rigidbody = other.rb, transform = other.c.transform,
				relativeVelocity = vs - vo,
				contacts = new[] { new ContactPoint { point = point, normal = normal, thisCollider = self.c, otherCollider = other.c } }
			};
		}
		static void SendTo(Collider c, string message, object arg) {
			GameObject g = c.gameObject;
			Rigidbody rb = c.attachedRigidbody;
			Engine.SendAll(g, message, arg);
			if (rb != null && !ReferenceEquals(rb.gameObject, g)) Engine.SendAll(rb.gameObject, message, arg);
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1) {
			var hits = new List<Collider>();
			foreach (Box b in Boxes()) {
				if ((layerMask & (1 << b.c.gameObject.layer)) == 0) continue;
				float dx = Math.Max(b.min.x - position.x, Math.Max(0, position.x - b.max.x));
				float dy = Math.Max(b.min.y - position.y, Math.Max(0, position.y - b.max.y));
				float dz = Math.Max(b.min.z - position.z, Math.Max(0, position.z - b.max.z));
				if (dx * dx + dy * dy + dz * dz <= radius * radius) hits.Add(b.c);
			}
			return hits.ToArray();
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float distance = float.PositiveInfinity, int layerMask = -5) {
			Vector3 d = direction.normalized;
			float[] o = { origin.x, origin.y, origin.z }, dir = { d.x, d.y, d.z };
			foreach (Box b in Boxes()) {
				if ((layerMask & (1 << b.c.gameObject.layer)) == 0) continue;
				float[] lo = { b.min.x, b.min.y, b.min.z }, hi = { b.max.x, b.max.y, b.max.z };
				bool inside = true;
				float tmin = 0, tmax = distance;
				for (int k = 0; k < 3; k++) {
					if (o[k] < lo[k] || o[k] > hi[k]) inside = false;
					if (Math.Abs(dir[k]) < 1e-9f) {
						if (o[k] < lo[k] || o[k] > hi[k]) tmin = float.PositiveInfinity;
						continue;
					}
					float t1 = (lo[k] - o[k]) / dir[k], t2 = (hi[k] - o[k]) / dir[k];
					tmin = Math.Max(tmin, Math.Min(t1, t2));
					tmax = Math.Min(tmax, Math.Max(t1, t2));
				}
				if (!inside && tmin <= tmax) return true;
			}
			return false;
		}
	}

	public struct LayerMask {
		/// <summary>
		/// Only these four built-in names are known, so "UI" and any layer defined in a project
		/// give -1 here, while Unity returns their layer numbers.
		/// </summary>
		internal static readonly Dictionary<string, int> layers = new Dictionary<string, int> {
			{ "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }
		};
		public int value;
		public static int NameToLayer(string layerName) { return layerName != null && layers.TryGetValue(layerName, out int l) ? l : -1; }
		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
	}
}
