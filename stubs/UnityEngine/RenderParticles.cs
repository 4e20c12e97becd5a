// Stand-in for UnityEngine.ParticleSystem (engine replacement: play/emission state and timing, no particles are simulated or drawn).
using System;

namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		float m_Duration = 5f;
		float m_StartLifetime = 5f;
		bool m_Loop = true;
		bool m_Emission = true;
		[NonSerialized] bool m_Playing;
		[NonSerialized] float m_PlayStart;

		public float duration { get { return m_Duration; } set { m_Duration = value; } }
		public float startLifetime { get { return m_StartLifetime; } set { m_StartLifetime = value; } }
		public bool loop { get { return m_Loop; } set { m_Loop = value; } }
		public bool enableEmission { get { return m_Emission; } set { m_Emission = value; } }

		/// <summary>True from Play until Stop; a non-looping system also ends once its duration and the last particles' lifetime have passed.</summary>
		public bool isPlaying => m_Playing && (m_Loop || Time.time - m_PlayStart < m_Duration + m_StartLifetime);

		/// <summary>Seconds into the current cycle.</summary>
		public float time => !isPlaying ? 0f : m_Loop ? Mathf.Repeat(Time.time - m_PlayStart, m_Duration) : Mathf.Min(Time.time - m_PlayStart, m_Duration);

		// Unity's parameterless forms act on the child systems too.
		public void Play() { Play(true); }
		public void Stop() { Stop(true); }
		public void Clear() { Clear(true); }

		public void Play(bool withChildren)
		{
			foreach (ParticleSystem p in Targets(withChildren))
			{
				if (p.isPlaying) continue;
				p.m_Playing = true;
				p.m_PlayStart = Time.time;
			}
		}

		public void Stop(bool withChildren)
		{
			foreach (ParticleSystem p in Targets(withChildren)) p.m_Playing = false;
		}

		/// <summary>Removes the live particles; there are none to remove here, so the play state is left as it is (as in Unity).</summary>
		public void Clear(bool withChildren) { }

		ParticleSystem[] Targets(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
	}
}
