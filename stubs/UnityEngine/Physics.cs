// Stand-in for Unity's physics (Unity can't be had here): no physics engine. Colliders have world
// bounds, Physics.Raycast hits the nearest collider bounds on the mask, trigger colliders send
// OnTriggerEnter/Stay/Exit and bodies OnCollisionEnter/Stay/Exit while bounds overlap, and
// CharacterController.Move moves and keeps to the ground. Rigidbodies keep state only.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine
{
	/// <summary>
	/// Unity's ForceMode also has Acceleration, but this stub defines only these three.
	/// </summary>
	public enum ForceMode { Force, Impulse, VelocityChange }
	/// <summary>
	/// Unity also defines Sides and Above, but here only Below can be set, and only by
	/// CharacterController.Move.
	/// </summary>
	[Flags] public enum CollisionFlags { None = 0, Below = 4 }

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
		public float distance { get; internal set; }
		public Transform transform { get { return collider == null ? null : collider.transform; } }
		public Rigidbody rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }
	}

	public class Collision
	{
		public Collider collider { get; internal set; }
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
		public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
	}

	public class ControllerColliderHit
	{
		public Collider collider { get; internal set; }
		public GameObject gameObject { get { return collider.gameObject; } }
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
		internal virtual Vector3 LocalCenter { get { return Vector3.zero; } }
		internal virtual Vector3 LocalSize { get { return Vector3.one; } }
		internal bool Live { get { return enabled && !destroyed && gameObject.activeInHierarchy; } }

		// The world box around the collider's local box, turned and scaled with its transform.
		public Bounds bounds
		{
			get
			{
				var t = transform;
				var s = t.lossyScale;
				var e = Vector3.Scale(LocalSize, s) * 0.5f;
				var r = t.rotation;
				Vector3 ax = r * Vector3.right, ay = r * Vector3.up, az = r * Vector3.forward;
				var ext = new Vector3(
					Math.Abs(ax.x) * e.x + Math.Abs(ay.x) * e.y + Math.Abs(az.x) * e.z,
					Math.Abs(ax.y) * e.x + Math.Abs(ay.y) * e.y + Math.Abs(az.y) * e.z,
					Math.Abs(ax.z) * e.x + Math.Abs(ay.z) * e.y + Math.Abs(az.z) * e.z);
				return new Bounds(t.TransformPoint(LocalCenter), ext * 2);
			}
		}
		internal override void OnAdded() { Physics.colliders.Add(this); }
		internal override void OnDestroyed() { Physics.colliders.Remove(this); base.OnDestroyed(); }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
		internal override Vector3 LocalCenter { get { return center; } }
		internal override Vector3 LocalSize { get { return size; } }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		internal override Vector3 LocalCenter { get { return center; } }
		internal override Vector3 LocalSize { get { return Vector3.one * radius * 2; } }
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		public float height = 2;
		public int direction = 1;
		internal override Vector3 LocalCenter { get { return center; } }
		internal override Vector3 LocalSize
		{
			get
			{
				float d = radius * 2, h = Math.Max(height, d);
				return direction == 0 ? new Vector3(h, d, d) : direction == 2 ? new Vector3(d, d, h) : new Vector3(d, h, d);
			}
		}
	}

	// No mesh here: the box the level table gives it.
	public class MeshCollider : Collider
	{
		/// <summary>
		/// Unity's MeshCollider has no center or size, because its bounds come from its mesh; here
		/// these two fields give the box.
		/// </summary>
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
		internal override Vector3 LocalCenter { get { return center; } }
		internal override Vector3 LocalSize { get { return size; } }
	}

	public class TerrainCollider : Collider
	{
		/// <summary>
		/// A flat slab one unit thick, with its top at the transform's height; Unity's
		/// TerrainCollider follows the heightmap.
		/// </summary>
		internal override Vector3 LocalCenter { get { var t = GetComponent<Terrain>(); return t == null ? Vector3.zero : new Vector3(t.size.x / 2, -0.5f, t.size.z / 2); } }
		internal override Vector3 LocalSize { get { var t = GetComponent<Terrain>(); return t == null ? new Vector3(2000, 1, 2000) : new Vector3(t.size.x, 1, t.size.z); } }
	}

	public class Collider2D : Behaviour { }

	public class Rigidbody : Component
	{
		/// <summary>
		/// Velocity is only stored: nothing here moves the body by it or applies gravity, unlike
		/// Unity's physics step.
		/// </summary>
		public Vector3 velocity;
		public Vector3 centerOfMass;
		public float mass = 1;
		public bool isKinematic;
		public bool detectCollisions = true;
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
		public void AddForce(Vector3 f) { AddForce(f, ForceMode.Force); }
		public void AddForce(Vector3 f, ForceMode mode)
		{
			if (isKinematic) return;
			velocity += mode == ForceMode.VelocityChange ? f : mode == ForceMode.Impulse ? f / mass : f * Time.fixedDeltaTime / (mode == ForceMode.Force ? mass : 1);
		}
		public void AddRelativeForce(Vector3 f) { AddForce(transform.TransformDirection(f), ForceMode.Force); }
		public void AddRelativeForce(Vector3 f, ForceMode mode) { AddForce(transform.TransformDirection(f), mode); }
		public void AddExplosionForce(float force, Vector3 at, float radius) { AddExplosionForce(force, at, radius, 0, ForceMode.Force); }
		public void AddExplosionForce(float force, Vector3 at, float radius, float upwards) { AddExplosionForce(force, at, radius, upwards, ForceMode.Force); }
		public void AddExplosionForce(float force, Vector3 at, float radius, float upwards, ForceMode mode)
		{
			var d = transform.position - at;
			if (radius > 0 && d.magnitude > radius) return;
			// Upwards is added to the push direction here; Unity instead lowers the apparent
			// explosion point by that amount.
			AddForce((d.normalized + Vector3.up * upwards) * force * (radius > 0 ? 1 - d.magnitude / radius : 1), mode);
		}
		public void Sleep() { velocity = Vector3.zero; }
	}

	public class CharacterController : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		public float height = 2;
		public float stepOffset = 0.3f;
		public bool detectCollisions = true;
		public bool isGrounded { get; private set; }
		public Vector3 velocity { get; private set; }
		public CollisionFlags collisionFlags { get; private set; }
		internal override Vector3 LocalCenter { get { return center; } }
		internal override Vector3 LocalSize { get { return new Vector3(radius * 2, Math.Max(height, radius * 2), radius * 2); } }

		// Moves by the motion and stands on the ground below when it reaches it.
		public CollisionFlags Move(Vector3 motion)
		{
			// Only the ground is checked: walls and ceilings never stop the move, Sides and Above
			// never get set, and OnControllerColliderHit is never sent, all of which Unity's swept
			// capsule does.
			var start = transform.position;
			var target = start + motion;
			float foot = LocalCenter.y * transform.lossyScale.y - LocalSize.y * transform.lossyScale.y / 2;
			float ground;
			collisionFlags = CollisionFlags.None;
			isGrounded = false;
			if (Physics.GroundBelow(this, new Vector3(target.x, Math.Max(start.y, target.y) + foot + stepOffset + 0.01f, target.z), out ground) && target.y + foot <= ground + 0.001f)
			{
				target.y = ground - foot;
				isGrounded = true;
				collisionFlags = CollisionFlags.Below;
			}
			transform.position = target;
			velocity = Time.deltaTime > 0 ? (target - start) / Time.deltaTime : Vector3.zero;
			return collisionFlags;
		}
		public bool SimpleMove(Vector3 speed)
		{
			// Unity ignores speed.y and builds gravity up over time; here speed.y is kept, and
			// gravity adds only a fixed per-frame amount each call that never accumulates.
			Move((speed + Physics.gravity * Math.Max(Time.deltaTime, 0.02f)) * Time.deltaTime);
			return isGrounded;
		}
	}

	public static class Physics
	{
		internal static readonly List<Collider> colliders = new List<Collider>();
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		public const int DefaultRaycastLayers = ~4;
		public static bool queriesHitTriggers = true;

		internal static void Reset() { colliders.Clear(); touching.Clear(); }

		static bool Hit(Collider c, Ray ray, float max, int mask, out float dist)
		{
			dist = 0;
			if (!c.Live || ((1 << c.gameObject.layer) & mask) == 0 || (c.isTrigger && !queriesHitTriggers)) return false;
			return c.bounds.IntersectRay(ray, out dist) && dist <= max;
		}

		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			hit = new RaycastHit();
			Collider best = null;
			float bestDist = float.MaxValue, d;
			foreach (var c in colliders.ToList())
				if (Hit(c, ray, maxDistance, layerMask, out d) && d < bestDist) { best = c; bestDist = d; }
			if (best == null) return false;
			var p = ray.GetPoint(bestDist);
			hit = new RaycastHit { collider = best, distance = bestDist, point = p, normal = Normal(best.bounds, p) };
			return true;
		}
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, LayerMask layerMask) { return Raycast(ray, out hit, maxDistance, (int)layerMask); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(new Ray(origin, direction), out hit, maxDistance, layerMask);
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, LayerMask layerMask) { return Raycast(new Ray(origin, direction), out hit, maxDistance, (int)layerMask); }
		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit h;
			return Raycast(new Ray(origin, direction), out h, maxDistance, layerMask);
		}
		public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit h;
			return Raycast(ray, out h, maxDistance, layerMask);
		}
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			var hits = new List<RaycastHit>();
			float d;
			foreach (var c in colliders.ToList())
				if (Hit(c, ray, maxDistance, layerMask, out d)) hits.Add(new RaycastHit { collider = c, distance = d, point = ray.GetPoint(d) });
			return hits.OrderBy(h => h.distance).ToArray();
		}

		static Vector3 Normal(Bounds b, Vector3 p)
		{
			var d = p - b.center;
			var e = b.extents;
			float x = e.x > 0 ? Math.Abs(d.x) / e.x : 0, y = e.y > 0 ? Math.Abs(d.y) / e.y : 0, z = e.z > 0 ? Math.Abs(d.z) / e.z : 0;
			if (y >= x && y >= z) return new Vector3(0, Math.Sign(d.y), 0);
			if (x >= z) return new Vector3(Math.Sign(d.x), 0, 0);
			return new Vector3(0, 0, Math.Sign(d.z));
		}

		// The top of the highest solid collider under the point (not the mover's own).
		internal static bool GroundBelow(Collider self, Vector3 from, out float ground)
		{
			ground = float.MinValue;
			bool found = false;
			foreach (var c in colliders)
			{
				if (!c.Live || c.isTrigger || c.transform.root == self.transform.root || c.gameObject.layer == 2) continue;
				var b = c.bounds;
				if (from.x < b.min.x || from.x > b.max.x || from.z < b.min.z || from.z > b.max.z || b.max.y > from.y) continue;
				if (b.max.y > ground) { ground = b.max.y; found = true; }
			}
			return found;
		}

		static bool Body(Collider c) { return c.attachedRigidbody != null || c is CharacterController; }

		// Overlaps of this frame: trigger and collision messages to both objects.
		internal static void Step()
		{
			var live = colliders.Where(c => c.Live).ToList();
			var now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < live.Count; i++)
				for (int j = i + 1; j < live.Count; j++)
				{
					Collider a = live[i], b = live[j];
					if (a.transform.root == b.transform.root) continue;
					// Kinematic bodies count and detectCollisions is never read here; Unity sends
					// collision messages only when a non-kinematic body takes part, and skips
					// bodies or controllers with detectCollisions off.
					if (!Body(a) && !Body(b)) continue;
					if (!a.bounds.Intersects(b.bounds)) continue;
					now.Add(a.id < b.id ? (a, b) : (b, a));
				}
			foreach (var p in now) Send(p, touching.Contains(p) ? "Stay" : "Enter");
			foreach (var p in touching.ToList()) if (!now.Contains(p) && !p.Item1.destroyed && !p.Item2.destroyed) Send(p, "Exit");
			touching = now;
		}

		static void Send((Collider, Collider) p, string phase)
		{
			var a = p.Item1; var b = p.Item2;
			if (a.isTrigger || b.isTrigger)
			{
				Tell(a, "OnTrigger" + phase, b);
				Tell(b, "OnTrigger" + phase, a);
			}
			else if (!(a is CharacterController) && !(b is CharacterController))
			{
				Tell(a, "OnCollision" + phase, new Collision { collider = b });
				Tell(b, "OnCollision" + phase, new Collision { collider = a });
			}
		}

		static void Tell(Collider c, string message, object arg)
		{
			if (c.destroyed || !c.gameObject.activeInHierarchy) return;
			foreach (var mb in c.gameObject.components.OfType<MonoBehaviour>().ToList())
				if (mb.IsLive) Messages.Send(mb, message, arg);
		}
	}
}
