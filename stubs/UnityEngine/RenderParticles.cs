// Stand-in for UnityEngine.ParticleSystem (engine replacement: play/emission state, no particles are simulated or drawn).
using System;

namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		float m_Duration = 5f;
		bool m_Emission = true;
		[NonSerialized] bool m_Playing;

		public float duration { get { return m_Duration; } set { m_Duration = value; } }
		public bool enableEmission { get { return m_Emission; } set { m_Emission = value; } }

		/// <summary>True from Play until Stop (the systems loop).</summary>
		public bool isPlaying => m_Playing;

		// Unity's parameterless forms act on the child systems too.
		public void Play() { Play(true); }
		public void Stop() { Stop(true); }
		public void Clear() { Clear(true); }

		public void Play(bool withChildren)
		{
			foreach (ParticleSystem p in Targets(withChildren)) p.m_Playing = true;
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
