// Stand-in for the game engine's physics, navigation and camera (namespace UnityEngine): every
// collider is an axis-aligned box, rigidbodies move by velocity and gravity, agents walk straight
// to their destination on the ground beneath them. No solver and no navmesh; see README.md.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		/// <summary>The box's size before scaling; its centre is the transform's position.</summary>
		public Vector3 size = Vector3.one;

		public Rigidbody attachedRigidbody
		{
			get
			{
				for (var t = transform; t != null; t = t.parent)
					if (t.GetComponent<Rigidbody>() is Rigidbody r) return r;
				return null;
			}
		}

		internal Vector3 Extents
		{
			get { var s = Vector3.Scale(size, transform.lossyScale) / 2; return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)); }
		}
		internal Vector3 Velocity => attachedRigidbody?.velocity ?? GetComponent<NavMeshAgent>()?.velocity ?? Vector3.zero;
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public bool isKinematic;
		public bool useGravity = true;
	}

	public struct ContactPoint
	{
		public Collider otherCollider;
		public Collider thisCollider;
	}

	public class Collision
	{
		public ContactPoint[] contacts;
		public Vector3 relativeVelocity;
	}

	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
	}

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~4;
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		static readonly bool[,] ignoredLayers = new bool[32, 32];
		static readonly HashSet<(int, int)> ignoredPairs = new HashSet<(int, int)>();
		static HashSet<(int, int)> touching = new HashSet<(int, int)>();

		static (int, int) Key(Collider a, Collider b) => a.id < b.id ? (a.id, b.id) : (b.id, a.id);
		public static void IgnoreCollision(Collider a, Collider b, bool ignore = true)
		{
			if (ignore) ignoredPairs.Add(Key(a, b)); else ignoredPairs.Remove(Key(a, b));
		}
		/// <summary>The host's layer collision settings.</summary>
		public static void IgnoreLayerCollision(int a, int b, bool ignore = true) => ignoredLayers[a, b] = ignoredLayers[b, a] = ignore;

		internal static void Reset()
		{
			Array.Clear(ignoredLayers);
			ignoredPairs.Clear();
			touching.Clear();
		}

		static List<Collider> Colliders(int mask) => Player.objects.Where(o => o.activeInHierarchy && (mask & 1 << o.layer) != 0)
			.SelectMany(o => o.components.OfType<Collider>()).Where(c => c.enabled).ToList();

		static bool Overlap(Collider a, Collider b)
		{
			Vector3 d = a.transform.position - b.transform.position, e = a.Extents + b.Extents;
			return Math.Abs(d.x) < e.x && Math.Abs(d.y) < e.y && Math.Abs(d.z) < e.z;
		}

		/// <summary>Moves rigidbodies and agents, then sends the enter messages for pairs of
		/// colliders that began to overlap this frame.</summary>
		internal static void Step(float dt)
		{
			foreach (var o in Player.objects.Where(o => o.activeInHierarchy).ToList())
				foreach (var c in o.components.ToArray())
				{
					if (c is Rigidbody r && !r.isKinematic)
					{
						if (r.useGravity) r.velocity += gravity * dt;
						r.transform.position += r.velocity * dt;
					}
					else if (c is NavMeshAgent agent && agent.enabled) agent.Step(dt);
				}
			// Only the start of an overlap is reported. No Stay or Exit messages are sent, and
			// overlapping boxes are not pushed apart. The engine's solver separates them and sends
			// OnTriggerStay, OnTriggerExit, OnCollisionStay and OnCollisionExit.
			var all = Colliders(~0);
			var now = new HashSet<(int, int)>();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++)
				{
					Collider a = all[i], b = all[j];
					if (a.gameObject == b.gameObject || !Overlap(a, b) || ignoredLayers[a.gameObject.layer, b.gameObject.layer] || ignoredPairs.Contains(Key(a, b)))
						continue;
					now.Add(Key(a, b));
					if (!touching.Contains(Key(a, b))) Enter(a, b);
				}
			touching = now;
		}

		static void Enter(Collider a, Collider b)
		{
			// Trigger messages go out even when neither object has a rigidbody; the engine sends
			// them only when at least one of the two has one.
			if (a.isTrigger || b.isTrigger)
			{
				a.SendMessage("OnTriggerEnter", b, SendMessageOptions.DontRequireReceiver);
				if (a && b) b.SendMessage("OnTriggerEnter", a, SendMessageOptions.DontRequireReceiver);
			}
			else if (a.attachedRigidbody || b.attachedRigidbody || a.GetComponent<NavMeshAgent>() || b.GetComponent<NavMeshAgent>())
			{
				Vector3 va = a.Velocity, vb = b.Velocity;
				a.SendMessage("OnCollisionEnter", new Collision { contacts = new[] { new ContactPoint { thisCollider = a, otherCollider = b } }, relativeVelocity = vb - va }, SendMessageOptions.DontRequireReceiver);
				if (a && b) b.SendMessage("OnCollisionEnter", new Collision { contacts = new[] { new ContactPoint { thisCollider = b, otherCollider = a } }, relativeVelocity = va - vb }, SendMessageOptions.DontRequireReceiver);
			}
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			hit = default;
			hit.distance = float.PositiveInfinity;
			var dir = direction.normalized;
			foreach (var c in Colliders(layerMask))
			{
				Vector3 p = c.transform.position, e = c.Extents, lo = p - e, hi = p + e;
				if (Math.Abs(origin.x - p.x) < e.x && Math.Abs(origin.y - p.y) < e.y && Math.Abs(origin.z - p.z) < e.z)
					continue;
				float enter = 0, exit = float.PositiveInfinity;
				int axis = -1;
				for (int k = 0; k < 3 && enter <= exit; k++)
				{
					float o = Get(origin, k), d = Get(dir, k);
					if (Math.Abs(d) < 1e-9f) { if (o < Get(lo, k) || o > Get(hi, k)) enter = float.PositiveInfinity; continue; }
					float t1 = (Get(lo, k) - o) / d, t2 = (Get(hi, k) - o) / d;
					if (t1 > t2) (t1, t2) = (t2, t1);
					if (t1 > enter) { enter = t1; axis = k; }
					exit = Math.Min(exit, t2);
				}
				if (axis < 0 || enter > exit || enter > maxDistance || enter >= hit.distance) continue;
				var normal = Vector3.zero;
				Set(ref normal, axis, Get(dir, axis) > 0 ? -1 : 1);
				hit = new RaycastHit { point = origin + dir * enter, normal = normal, distance = enter, collider = c };
			}
			return hit.collider != null;
		}
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
			=> Raycast(ray.origin, ray.direction, out hit, maxDistance, layerMask);
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hit, int layerMask = DefaultRaycastLayers)
			=> Raycast(start, end - start, out hit, (end - start).magnitude, layerMask);

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = ~0)
		{
			return Colliders(layerMask).Where(c =>
			{
				Vector3 p = c.transform.position, e = c.Extents;
				var nearest = new Vector3(Mathf.Clamp(position.x, p.x - e.x, p.x + e.x), Mathf.Clamp(position.y, p.y - e.y, p.y + e.y), Mathf.Clamp(position.z, p.z - e.z, p.z + e.z));
				return (nearest - position).sqrMagnitude <= radius * radius;
			}).ToArray();
		}

		static float Get(Vector3 v, int k) => k == 0 ? v.x : k == 1 ? v.y : v.z;
		static void Set(ref Vector3 v, int k, float f) { if (k == 0) v.x = f; else if (k == 1) v.y = f; else v.z = f; }
	}

	/// <summary>Walks straight toward its destination at its speed, standing on the ground beneath it
	/// plus its baseOffset; a velocity set from outside moves it and dies away.</summary>
	public class NavMeshAgent : Behaviour
	{
		public float speed = 3.5f;
		public float acceleration = 8;
		public float baseOffset;
		Vector3 target, walk, push;
		bool hasTarget, stopped;

		public Vector3 destination { get => target; set { target = value; hasTarget = true; } }
		public Vector3 velocity { get => walk + push; set => push = value; }
		/// <summary>
		/// stopUpdates is ignored; the engine also stops updating the agent's position when it is
		/// true.
		/// </summary>
		public void Stop(bool stopUpdates = false) => stopped = true;
		public void Resume() => stopped = false;
		public void Move(Vector3 offset) => transform.position += new Vector3(offset.x, 0, offset.z);
		// Like the engine's agent, one that is turned off and on again starts at rest.
		internal override void Disabled() => push = Vector3.zero;

		internal void Step(float dt)
		{
			walk = Vector3.zero;
			var to = target - transform.position;
			to.y = 0;
			if (hasTarget && !stopped && to.magnitude > 0.01f && dt > 0)
				walk = to.normalized * Math.Min(speed, to.magnitude / dt);
			var move = velocity * dt;
			transform.position += new Vector3(move.x, 0, move.z);
			// The colliders of the Default layer (ground and scenery) stand for the navmesh; the ray
			// starts a little above the centre so that a centre lying on the ground still finds it.
			if (Physics.Raycast(transform.position + Vector3.up * 0.01f, -Vector3.up, out var ground, float.PositiveInfinity, 1))
				transform.position = new Vector3(transform.position.x, ground.point.y + baseOffset, transform.position.z);
			push = Vector3.MoveTowards(push, Vector3.zero, acceleration * dt);
		}
	}

	/// <summary>A perspective camera; the main one is the camera tagged MainCamera.</summary>
	public class Camera : Behaviour
	{
		public float fieldOfView = 60;

		public static Camera main => Player.objects.Where(o => o.activeInHierarchy && o.tag == "MainCamera")
			.Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

		float HalfHeight => Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2);
		float Aspect => (float)Screen.width / Screen.height;

		public Ray ScreenPointToRay(Vector3 p)
		{
			var local = new Vector3((p.x / Screen.width * 2 - 1) * HalfHeight * Aspect, (p.y / Screen.height * 2 - 1) * HalfHeight, 1);
			return new Ray(transform.position, transform.rotation * local);
		}

		public Vector3 WorldToViewportPoint(Vector3 world)
		{
			var v = Quaternion.Inverse(transform.rotation) * (world - transform.position);
			return new Vector3((v.x / (v.z * HalfHeight * Aspect) + 1) / 2, (v.y / (v.z * HalfHeight) + 1) / 2, v.z);
		}
	}
}
