// Stand-in for UnityEngine.Animator, AnimatorStateInfo and RuntimeAnimatorController (engine replacement: plays a small state machine given as data, no poses).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	// A controller as data (built by the host or a test): states with a length, trigger/end transitions and animation events.
	public class RuntimeAnimatorController : Object
	{
		internal sealed class State { public string name; public float length; public List<Event> events = new List<Event>(); }
		internal sealed class Transition { public string from, to, trigger; }
		internal sealed class Event { public float time; public string function, stringParameter; public float floatParameter; }

		public string defaultState;
		internal readonly List<State> states = new List<State>();
		internal readonly List<Transition> transitions = new List<Transition>();

		/// <summary>
		/// Unity's RuntimeAnimatorController has no AddState, AddTransition or AddEvent and is not
		/// built in code; here states, transitions and events are added as plain data.
		/// </summary>
		public void AddState(string name, float length) { states.Add(new State { name = name, length = length }); }

		public void AddTransition(string from, string to, string trigger) { transitions.Add(new Transition { from = from, to = to, trigger = trigger }); }

		public void AddEvent(string state, float time, string functionName, string stringParameter = null, float floatParameter = 0f)
		{
			Find(state).events.Add(new Event { time = time, function = functionName, stringParameter = stringParameter, floatParameter = floatParameter });
		}

		internal State Find(string name)
		{
			foreach (State s in states) if (s.name == name) return s;
			throw new ArgumentException("No animator state named " + name);
		}

		internal State Entry { get { return defaultState != null ? Find(defaultState) : states.Count > 0 ? states[0] : null; } }
	}

	public struct AnimatorStateInfo
	{
		internal string m_Name;

		public bool IsName(string name) { return name == m_Name || name == "Base Layer." + m_Name; }
		public int nameHash { get { return Animator.StringToHash("Base Layer." + m_Name); } }
	}

	public sealed class Animator : Behaviour
	{
		public RuntimeAnimatorController runtimeAnimatorController;
		/// <summary>
		/// Stored but never read, so no root motion ever moves the object, unlike Unity.
		/// </summary>
		public bool applyRootMotion;

		[NonSerialized] Dictionary<int, float> m_Floats;
		[NonSerialized] HashSet<int> m_Triggers;
		[NonSerialized] RuntimeAnimatorController m_Playing;
		[NonSerialized] RuntimeAnimatorController.State m_State;
		[NonSerialized] float m_Time;
		[NonSerialized] bool m_EntryPending;

		Dictionary<int, float> Floats { get { return m_Floats ?? (m_Floats = new Dictionary<int, float>()); } }
		HashSet<int> Triggers { get { return m_Triggers ?? (m_Triggers = new HashSet<int>()); } }

		// FNV-1a over the UTF-16 code units: stable across runs.
		public static int StringToHash(string name)
		{
			uint h = 2166136261;
			foreach (char c in name) { h ^= c; h *= 16777619; }
			return unchecked((int)h);
		}

		public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
		public void SetFloat(int id, float value) { Floats[id] = value; }
		public void SetFloat(int id, float value, float dampTime, float deltaTime)
		{
			float cur = GetFloat(id);
			Floats[id] = dampTime <= 0f ? value : cur + (value - cur) * Math.Min(1f, deltaTime / dampTime);
		}
		public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
		public float GetFloat(int id) { float v; return Floats.TryGetValue(id, out v) ? v : 0f; }
		public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
		public void SetTrigger(int id) { Triggers.Add(id); }
		public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
		public void ResetTrigger(int id) { Triggers.Remove(id); }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			Sync();
			// The layerIndex argument is ignored, so every layer reports the one state machine;
			// with no controller or no states the name is fixed at Idle, which Unity does not do.
			return new AnimatorStateInfo { m_Name = m_State != null ? m_State.name : "Idle" };
		}

		// Transitions are instant.
		public bool IsInTransition(int layerIndex) { return false; }

		// Enters the entry state when the controller is first seen or was replaced.
		void Sync()
		{
			if (ReferenceEquals(m_Playing, runtimeAnimatorController)) return;
			m_Playing = runtimeAnimatorController;
			m_State = null;
			m_Time = 0f;
			m_State = m_Playing != null ? m_Playing.Entry : null;
			m_EntryPending = m_State != null; // its time-0 events fire on the next step
		}

		void Enter(RuntimeAnimatorController.State s)
		{
			m_State = s;
			m_EntryPending = false;
			m_Time = 0f;
			foreach (RuntimeAnimatorController.Event e in s.events.ToArray())
				if (e.time <= 0f && m_State == s) Fire(e);
		}

		void Fire(RuntimeAnimatorController.Event e)
		{
			object arg = e.stringParameter;
			// Without a string: the float only if a receiver takes one (Unity passes the parameter the method asks for).
			if (arg == null)
				foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
					foreach (MethodInfo m in mb.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
						if (m.Name == e.function && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType == typeof(float)) arg = e.floatParameter;
			// An event with no receiver passes silently here, whereas Unity logs an error for it.
			gameObject.SendMessage(e.function, arg, SendMessageOptions.DontRequireReceiver);
		}

		void Tick(float dt)
		{
			Sync();
			if (m_State == null) return;
			RuntimeAnimatorController c = m_Playing;
			if (m_EntryPending) { m_EntryPending = false; Enter(m_State); }
			foreach (RuntimeAnimatorController.Transition t in c.transitions)
			{
				if (t.trigger == null || (t.from != "Any" && t.from != m_State.name)) continue;
				int id = StringToHash(t.trigger);
				if (!Triggers.Contains(id)) continue;
				Triggers.Remove(id);
				Enter(c.Find(t.to));
				break;
			}
			float advance = dt;
			for (int guard = 0; guard < 16 && m_State != null; guard++)
			{
				RuntimeAnimatorController.State s = m_State;
				float t0 = m_Time;
				m_Time += advance;
				foreach (RuntimeAnimatorController.Event e in s.events.ToArray())
					if (e.time > t0 && e.time <= m_Time && m_State == s) Fire(e);
				if (m_State != s || !ReferenceEquals(m_Playing, c) || m_Time < s.length) return;
				RuntimeAnimatorController.Transition end = null;
				foreach (RuntimeAnimatorController.Transition t in c.transitions)
					if (t.trigger == null && t.from == s.name) { end = t; break; }
				if (end == null)
					foreach (RuntimeAnimatorController.Transition t in c.transitions)
						if (t.trigger == null && t.from == "Any") { end = t; break; }
				if (end == null) return; // holds its last frame
				advance = m_Time - s.length;
				Enter(c.Find(end.to));
			}
		}

		// Called by the frame loop once per frame after Update, the coroutines and the agents.
		internal static void StepAll(float deltaTime)
		{
			foreach (Animator a in Object.FindObjectsOfType<Animator>())
				if (a != null && a.enabled && a.gameObject.activeInHierarchy) a.Tick(deltaTime);
		}
	}
}
