// Stand-in for UnityEngine.Physics (engine replacement: ray casts against collider shapes, trigger messages, minimal rigidbody integration).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Physics
	{
		const int IgnoreRaycastLayer = 2; // layer index excluded from ray casts by default

		struct Pair : IEquatable<Pair>
		{
			public Collider a, b;
			public bool Equals(Pair o) => (ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b)) || (ReferenceEquals(a, o.b) && ReferenceEquals(b, o.a));
			public override bool Equals(object o) => o is Pair p && Equals(p);
			public override int GetHashCode() => RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b);
		}

		static List<Pair> s_Touching = new List<Pair>();

		public static RaycastHit[] RaycastAll(Ray ray) { return RaycastAll(ray, float.PositiveInfinity); }

		/// <summary>
		/// Hits come back sorted nearest first; Unity's RaycastAll returns them in no set order.
		/// </summary>
		public static RaycastHit[] RaycastAll(Ray ray, float distance)
		{
			Ray r = new Ray(ray.origin, ray.direction.normalized);
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in LiveColliders())
			{
				if (c.gameObject.layer == IgnoreRaycastLayer) continue;
				float t = c.RayEntry(r);
				if (t >= 0f && t <= distance) hits.Add(new RaycastHit { m_Collider = c, distance = t });
			}
			hits.Sort((x, y) => x.distance.CompareTo(y.distance));
			return hits.ToArray();
		}

		static List<Collider> LiveColliders()
		{
			List<Collider> list = new List<Collider>();
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
				if (IsLive(c)) list.Add(c);
			return list;
		}

		static bool IsLive(Collider c) { return c != null && c.enabled && c.gameObject.activeInHierarchy; }

		/// <summary>
		/// Two boxes are tested only by their world-aligned bounds, so a rotated box overlaps more
		/// than it does in Unity, which uses the oriented shape.
		/// </summary>
		static bool Overlap(Collider a, Collider b)
		{
			SphereCollider s = a as SphereCollider ?? b as SphereCollider;
			if (s != null)
			{
				Collider o = ReferenceEquals(s, a) ? b : a;
				float r = s.worldRadius;
				return (o.ClosestPoint(s.worldCenter) - s.worldCenter).sqrMagnitude <= r * r;
			}
			Vector3 amin, amax, bmin, bmax;
			a.GetAabb(out amin, out amax); b.GetAabb(out bmin, out bmax);
			return amin.x <= bmax.x && bmin.x <= amax.x && amin.y <= bmax.y && bmin.y <= amax.y && amin.z <= bmax.z && bmin.z <= amax.z;
		}

		// Called by the frame loop once per frame after FixedUpdate: moves non-kinematic bodies, then sends the trigger messages.
		internal static void Step()
		{
			// Bodies advance once per call by Time.deltaTime, not in Unity's fixed timesteps.
			float dt = Time.deltaTime;
			foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
				if (body != null && body.gameObject.activeInHierarchy) body.Integrate(dt);

			List<Collider> cols = LiveColliders();
			Rigidbody[] bodies = new Rigidbody[cols.Count];
			for (int i = 0; i < cols.Count; i++) bodies[i] = cols[i].attachedRigidbody;
			List<Pair> now = new List<Pair>();
			for (int i = 0; i < cols.Count; i++)
				for (int j = i + 1; j < cols.Count; j++)
				{
					Collider a = cols[i], b = cols[j];
					if (!a.isTrigger && !b.isTrigger) continue;
					if (a.gameObject == b.gameObject) continue;
					if (bodies[i] == null && bodies[j] == null) continue;
					if (bodies[i] != null && bodies[i] == bodies[j]) continue;
					if (Overlap(a, b)) now.Add(new Pair { a = a, b = b });
				}

			HashSet<Pair> nowSet = new HashSet<Pair>(now), before = new HashSet<Pair>(s_Touching);
			List<Pair> old = s_Touching;
			s_Touching = now;
			foreach (Pair p in old)
				if (!nowSet.Contains(p)) Send(p, "OnTriggerExit");
			foreach (Pair p in now)
				if (IsLive(p.a) && IsLive(p.b)) Send(p, before.Contains(p) ? "OnTriggerStay" : "OnTriggerEnter");
		}

		static void Send(Pair p, string message)
		{
			if (p.a != null && p.a.gameObject.activeInHierarchy) p.a.gameObject.SendMessage(message, p.b, SendMessageOptions.DontRequireReceiver);
			if (p.b != null && p.b.gameObject.activeInHierarchy) p.b.gameObject.SendMessage(message, p.a, SendMessageOptions.DontRequireReceiver);
		}

		// Forgets every touching pair (no messages); for Engine.Reset.
		internal static void Reset() { s_Touching.Clear(); }
	}
}
