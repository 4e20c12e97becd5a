// Stand-in for UnityEngine.Collider, BoxCollider, SphereCollider, Rigidbody and RaycastHit (engine replacement: simple axis-aligned shapes, no collision response).
using System;

namespace UnityEngine
{
	public class Collider : Component
	{
		bool m_Enabled = true;
		public bool isTrigger;

		// Colliders are Components with their own enabled flag in Unity (not Behaviours).
		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

		public Bounds bounds { get { Vector3 min, max; GetAabb(out min, out max); return new Bounds((min + max) * 0.5f, max - min); } }

		internal virtual void GetAabb(out Vector3 min, out Vector3 max) { min = max = transform.position; }

		// Distance along the ray to the entry point, or -1 (rays starting inside a collider do not hit it, as in Unity).
		internal virtual float RayEntry(Ray ray)
		{
			Vector3 min, max; GetAabb(out min, out max);
			Vector3 o = ray.origin, d = ray.direction;
			float t0 = float.NegativeInfinity, t1 = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-8f) { if (o[i] < min[i] || o[i] > max[i]) return -1f; continue; }
				float a = (min[i] - o[i]) / d[i], b = (max[i] - o[i]) / d[i];
				if (a > b) { float s = a; a = b; b = s; }
				t0 = Math.Max(t0, a); t1 = Math.Min(t1, b);
			}
			return t0 <= t1 && t0 >= 0f ? t0 : -1f;
		}

		internal virtual Vector3 ClosestPoint(Vector3 p)
		{
			Vector3 min, max; GetAabb(out min, out max);
			return Vector3.Max(min, Vector3.Min(max, p));
		}

		internal Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody r = t.GetComponent<Rigidbody>();
					if (r != null) return r;
				}
				return null;
			}
		}
	}

	public sealed class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		internal override void GetAabb(out Vector3 min, out Vector3 max)
		{
			min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue); max = -min;
			for (int i = 0; i < 8; i++)
			{
				Vector3 c = center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
				Vector3 w = transform.TransformPoint(c);
				min = Vector3.Min(min, w); max = Vector3.Max(max, w);
			}
		}
	}

	public sealed class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;

		internal Vector3 worldCenter { get { return transform.TransformPoint(center); } }
		internal float worldRadius { get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); } }

		internal override void GetAabb(out Vector3 min, out Vector3 max)
		{
			Vector3 r = Vector3.one * worldRadius, c = worldCenter;
			min = c - r; max = c + r;
		}

		internal override float RayEntry(Ray ray)
		{
			Vector3 oc = ray.origin - worldCenter;
			float r = worldRadius, b = Vector3.Dot(oc, ray.direction), c = oc.sqrMagnitude - r * r;
			if (c <= 0f) return -1f;
			float disc = b * b - c;
			if (disc < 0f) return -1f;
			float t = -b - (float)Math.Sqrt(disc);
			return t >= 0f ? t : -1f;
		}

		internal override Vector3 ClosestPoint(Vector3 p)
		{
			Vector3 d = p - worldCenter;
			float r = worldRadius;
			return d.sqrMagnitude <= r * r ? p : worldCenter + d.normalized * r;
		}
	}

	public sealed class Rigidbody : Component
	{
		public float mass = 1f;
		public bool useGravity = true; // stored only: there is no ground collision, so gravity is not applied
		public bool isKinematic;
		public float sleepVelocity = 0.14f;
		[NonSerialized] public Vector3 velocity;
		[NonSerialized] Vector3 m_Force;

		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }

		public void AddForce(Vector3 force) { m_Force += force; }
		public void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z)); }
		public void AddRelativeForce(Vector3 force) { m_Force += transform.rotation * force; }
		public void AddRelativeForce(float x, float y, float z) { AddRelativeForce(new Vector3(x, y, z)); }

		internal void Integrate(float dt)
		{
			if (isKinematic) { m_Force = Vector3.zero; return; }
			velocity += m_Force * (dt / (mass > 0f ? mass : 1f));
			m_Force = Vector3.zero;
			if (velocity != Vector3.zero) transform.position += velocity * dt;
		}
	}

	public struct RaycastHit
	{
		internal Collider m_Collider;
		public Vector3 point;
		public float distance;
		public Collider collider { get { return m_Collider; } }
		public Transform transform { get { return m_Collider == null ? null : m_Collider.attachedRigidbody != null ? m_Collider.attachedRigidbody.transform : m_Collider.transform; } }
		public Rigidbody rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }
	}
}
