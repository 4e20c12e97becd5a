// Stand-in for UnityEngine.NavMeshAgent, NavMeshObstacle, NavMeshHit and their enums (Unity-4 navigation API; engine replacement without a nav mesh: straight paths).
using System;

namespace UnityEngine
{
	public enum NavMeshPathStatus { PathComplete = 0, PathPartial = 1 }

	public enum ObstacleAvoidanceType { NoObstacleAvoidance = 0, MedQualityObstacleAvoidance = 2, HighQualityObstacleAvoidance = 4 }

	public struct NavMeshHit
	{
		public Vector3 position { get; set; }
	}

	public sealed class NavMeshObstacle : Behaviour
	{
		public float radius = 0.5f;
		public bool carving;
	}

	public sealed class NavMeshAgent : Behaviour
	{
		public float speed = 3.5f;
		public float stoppingDistance;
		public bool updateRotation = true;
		public ObstacleAvoidanceType obstacleAvoidanceType = ObstacleAvoidanceType.HighQualityObstacleAvoidance;

		[NonSerialized] bool m_HasPath, m_Stopped;
		[NonSerialized] Vector3 m_Destination;
		[NonSerialized] public Vector3 velocity;

		public bool hasPath { get { return m_HasPath; } }
		public bool pathPending { get { return false; } }
		public bool isPathStale { get { return false; } }
		public NavMeshPathStatus pathStatus { get { return NavMeshPathStatus.PathComplete; } }
		public Vector3 destination { get { return m_HasPath ? m_Destination : transform.position; } }
		public float remainingDistance { get { return m_HasPath ? Vector3.Distance(transform.position, m_Destination) : 0f; } }

		// The simulated position; without a mesh it is the transform's position.
		public Vector3 nextPosition { set { transform.position = value; } }

		// Unity-4 behaviour: setting a destination also resumes a stopped agent.
		public bool SetDestination(Vector3 target)
		{
			m_Destination = target;
			m_HasPath = true;
			m_Stopped = false;
			return true;
		}

		public void Stop() { m_Stopped = true; velocity = Vector3.zero; }
		public void ResetPath() { m_HasPath = false; }
		public void Move(Vector3 offset) { transform.position += offset; }

		public bool Warp(Vector3 newPosition)
		{
			transform.position = newPosition;
			m_HasPath = false;
			velocity = Vector3.zero;
			return true;
		}

		public bool FindClosestEdge(out NavMeshHit hit)
		{
			hit = new NavMeshHit { position = transform.position };
			return true;
		}

		void Tick(float dt)
		{
			Vector3 pos = transform.position, d = m_Destination - pos;
			float dist = d.magnitude;
			// Keeps moving until strictly inside the stopping distance (callers test remainingDistance < stoppingDistance).
			if (!m_HasPath || m_Stopped || dist <= 0f || (stoppingDistance > 0f && dist < stoppingDistance) || dt <= 0f)
			{
				velocity = Vector3.zero;
				return;
			}
			float step = Math.Min(speed * dt, dist);
			Vector3 dir = d / dist;
			velocity = dir * speed;
			transform.position = step >= dist ? m_Destination : pos + dir * step;
			if (step >= dist) velocity = Vector3.zero;
			Vector3 flat = new Vector3(dir.x, 0f, dir.z);
			if (updateRotation && flat.sqrMagnitude > 1e-8f)
				transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(flat), 120f * dt); // Unity's default angular speed
		}

		// Called by the frame loop once per frame after Update and the coroutines.
		internal static void StepAll(float deltaTime)
		{
			foreach (NavMeshAgent a in Object.FindObjectsOfType<NavMeshAgent>())
				if (a != null && a.enabled && a.gameObject.activeInHierarchy) a.Tick(deltaTime);
		}
	}
}
