// Stand-in for the game engine's physics: colliders as boxes in world space, Raycast against them with
// layer masks, trigger messages (OnTriggerEnter/Stay/Exit) for overlapping boxes sent by name, and a
// Rigidbody that moves by its velocity and gravity and lands on solid boxes.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Impulse = 1, Acceleration = 5 }

	public struct LayerMask
	{
		public int value;
		public static implicit operator int(LayerMask m) { return m.value; }
		public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
		/// <summary>Layer names; the host may name more.</summary>
		public static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Guide", "Ground" };
		public static int NameToLayer(string name) { return System.Array.IndexOf(names, name); }
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
	}

	public class Collider : Component
	{
		bool enabledValue = true;
		public bool enabled { get { return enabledValue; } set { enabledValue = value; } }
		public bool isTrigger;
		public Vector3 center;
		public Vector3 size = Vector3.one;
		/// <summary>The world-space box: center and size scaled by the object's scale, rotation ignored.</summary>
		public Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.TransformPoint(center), new Vector3(System.Math.Abs(size.x * s.x), System.Math.Abs(size.y * s.y), System.Math.Abs(size.z * s.z)));
			}
		}
		public Vector3 ClosestPointOnBounds(Vector3 position) { return bounds.ClosestPoint(position); }
		internal bool Live { get { return enabledValue && !destroyed && gameObject.activeInHierarchy; } }
	}
	public class BoxCollider : Collider { }
	/// <summary>
	/// A sphere collider is treated as the same box as BoxCollider, using center and size; Unity's
	/// is round and sized by a radius.
	/// </summary>
	public class SphereCollider : Collider { }

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public bool useGravity = true;
		public float mass = 1f;
		public void AddForce(Vector3 force, ForceMode mode)
		{
			float dt = mode == ForceMode.Force || mode == ForceMode.Acceleration ? Time.fixedDeltaTime : 1f;
			float m = mode == ForceMode.Force || mode == ForceMode.Impulse ? mass : 1f;
			velocity += force * (dt / m);
		}
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		public const int DefaultRaycastLayers = ~(1 << 2);
		static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		internal static void ResetState() { touching.Clear(); }

		static IEnumerable<Collider> Colliders()
		{
			return Engine.LiveObjects().SelectMany(go => go.GetComponents<Collider>()).Where(c => c.Live).ToList();
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) { return Raycast(origin, direction, out RaycastHit _, maxDistance, layerMask); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) { return Raycast(origin, direction, out hitInfo, maxDistance, DefaultRaycastLayers); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			Vector3 dir = direction.normalized;
			float best = maxDistance;
			bool found = false;
			foreach (Collider c in Colliders())
			{
				if (c.isTrigger || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				if (Intersect(c.bounds, origin, dir, out float dist, out Vector3 normal) && dist <= best)
				{
					best = dist; found = true;
					hitInfo = new RaycastHit { point = origin + dir * dist, normal = normal };
				}
			}
			return found;
		}

		// Slab test of a ray against a box.
		static bool Intersect(Bounds b, Vector3 o, Vector3 d, out float dist, out Vector3 normal)
		{
			float tmin = 0f, tmax = float.PositiveInfinity;
			normal = Vector3.zero;
			dist = 0f;
			for (int axis = 0; axis < 3; axis++)
			{
				float lo = b.min[axis], hi = b.max[axis];
				if (System.Math.Abs(d[axis]) < 1e-8f) { if (o[axis] < lo || o[axis] > hi) return false; continue; }
				float t1 = (lo - o[axis]) / d[axis], t2 = (hi - o[axis]) / d[axis];
				float sign = -1f;
				if (t1 > t2) { float t = t1; t1 = t2; t2 = t; sign = 1f; }
				if (t1 > tmin) { tmin = t1; normal = Vector3.zero; normal[axis] = sign; }
				tmax = System.Math.Min(tmax, t2);
				if (tmin > tmax) return false;
			}
			dist = tmin;
			return true;
		}

		// Trigger messages for overlapping boxes where one is a trigger, once a frame.
		internal static void Step()
		{
			List<Collider> all = Colliders().ToList();
			foreach (Rigidbody body in all.Select(c => c.GetComponent<Rigidbody>()).Where(b => b != null).Distinct()) Move(body, all);
			var now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++)
				{
					Collider a = all[i], b = all[j];
					if ((!a.isTrigger && !b.isTrigger) || a.gameObject == b.gameObject) continue;
					if (a.bounds.Intersects(b.bounds)) now.Add((a, b));
				}
			foreach (var pair in now)
			{
				string message = touching.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter";
				Send(pair.Item1, pair.Item2, message);
			}
			foreach (var pair in touching.ToList())
				if (!now.Contains(pair) && pair.Item1 && pair.Item2) Send(pair.Item1, pair.Item2, "OnTriggerExit");
			touching.Clear();
			touching.UnionWith(now);
		}

		// A body falls by its velocity and gravity; its solid box lands on the solid boxes it falls onto.
		static void Move(Rigidbody body, List<Collider> all)
		{
			// This runs once per rendered frame with Time.deltaTime, not in Unity's fixed steps of
			// fixedDeltaTime.
			if (body.useGravity) body.velocity += gravity * Time.deltaTime;
			Vector3 step = body.velocity * Time.deltaTime;
			body.transform.position += step;
			Collider own = body.GetComponents<Collider>().FirstOrDefault(c => !c.isTrigger);
			if (own == null || body.velocity.y > 0f) return;
			foreach (Collider other in all)
			{
				if (other.isTrigger || other.transform.IsChildOf(body.transform) || !own.bounds.Intersects(other.bounds)) continue;
				float lift = other.bounds.max.y - own.bounds.min.y;
				if (lift > -step.y + 0.01f) continue;
				body.transform.position += Vector3.up * Mathf.Max(lift, 0f);
				body.velocity = new Vector3(body.velocity.x, 0f, body.velocity.z);
			}
		}

		static void Send(Collider a, Collider b, string message)
		{
			if (a && b) a.gameObject.SendMessage(message, b, SendMessageOptions.DontRequireReceiver);
			if (a && b) b.gameObject.SendMessage(message, a, SendMessageOptions.DontRequireReceiver);
		}
	}
}
