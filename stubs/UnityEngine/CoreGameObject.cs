// Stand-in for UnityEngine.GameObject, Component, Behaviour and MonoBehaviour (engine replacement, no rendering).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal readonly Transform m_Transform;
		internal bool m_ActiveSelf = true;
		internal string m_Tag = "Untagged";
		internal int m_Layer;
		internal bool m_Pending;      // created while a level is built (or by the host between frames): Awake comes later
		internal bool m_Prefab;       // Engine.MarkPrefab: this tree is outside the scene
		internal bool m_DontDestroy;  // survives LoadLevel (set on roots)
		internal bool m_Visible;      // OnBecameVisible was sent last

		public GameObject() : this("New Game Object") { }

		public GameObject(string name, params Type[] components) : this(0, name)
		{
			Engine.AddNew(this);
			if (components != null) foreach (Type t in components) AddComponent(t);
		}

		// Bare object for the cloner: not registered with the engine.
		internal GameObject(int raw, string name)
		{
			m_Name = name;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return m_Transform; } }
		public int layer { get { return m_Layer; } set { m_Layer = value; } }
		/// <summary>
		/// Any string is accepted here and null becomes Untagged, whereas Unity reports an error
		/// for a tag that is not defined in its tag manager, both when setting the tag and in
		/// CompareTag.
		/// </summary>
		public string tag { get { return m_Tag; } set { m_Tag = value ?? "Untagged"; } }
		public bool CompareTag(string tag) { return m_Tag == tag; }

		public bool activeSelf { get { return m_ActiveSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_Transform; t != null; t = t.m_Parent)
					if (!t.m_GameObject.m_ActiveSelf) return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value) return;
			bool was = activeInHierarchy;
			m_ActiveSelf = value;
			if (was != activeInHierarchy) Engine.Refresh(this);
		}

		// In the scene: not destroyed and not part of a prefab tree.
		internal bool InScene
		{
			get
			{
				if (m_Destroyed) return false;
				for (Transform t = m_Transform; t != null; t = t.m_Parent)
					if (t.m_GameObject.m_Prefab) return false;
				return true;
			}
		}
		// Receives messages: in the scene and past its (deferred) creation.
		internal bool IsLive { get { return !m_Pending && InScene; } }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type componentType)
		{
			if (componentType == typeof(Transform)) return m_Transform;
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.m_GameObject = this;
			m_Components.Add(c);
			Cloner.ApplyDefaults(c);
			// Awake and OnEnable run here only when the object is live and active. On an object
			// created during a level build, or by the host between frames, they wait for the
			// engine's next pending flush, whereas Unity's AddComponent on an active GameObject
			// calls Awake at once.
			if (IsLive && activeInHierarchy) Engine.AwakeAndEnable(c);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in m_Components) if (c is T) return (T)(object)c;
			return default(T);
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in m_Components) if (c is T) list.Add((T)(object)c);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			Collect(this, list, includeInactive, true);
			return list.Count > 0 ? list[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			Collect(this, list, includeInactive, false);
			return list.ToArray();
		}

		static bool Collect<T>(GameObject go, List<T> list, bool includeInactive, bool firstOnly)
		{
			if (!includeInactive && !go.activeInHierarchy) return false;
			foreach (Component c in go.m_Components)
				if (c is T) { list.Add((T)(object)c); if (firstOnly) return true; }
			foreach (Transform child in go.m_Transform.m_Children)
				if (Collect(child.m_GameObject, list, includeInactive, firstOnly) && firstOnly) return true;
			return false;
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = m_Transform; t != null; t = t.m_Parent)
			{
				if (!t.m_GameObject.activeInHierarchy) continue;
				T c = t.m_GameObject.GetComponent<T>();
				if (c != null) return c;
			}
			return default(T);
		}

		// Unity-4 shortcut properties.
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		public void SendMessage(string methodName) { Engine.Send(this, methodName, null, false, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { Engine.Send(this, methodName, null, false, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { Engine.Send(this, methodName, value, true, options); }

		public static GameObject Find(string name)
		{
			if (name == null) return null;
			if (name.IndexOf('/') >= 0)
			{
				bool absolute = name.StartsWith("/");
				string path = name.TrimStart('/');
				int slash = path.IndexOf('/');
				string first = slash < 0 ? path : path.Substring(0, slash);
				foreach (GameObject go in Engine.ActiveSceneObjects())
				{
					if (go.m_Name != first || (absolute && go.m_Transform.m_Parent != null)) continue;
					Transform t = slash < 0 ? go.m_Transform : go.m_Transform.Find(path.Substring(slash + 1));
					if (t != null && t.m_GameObject.activeInHierarchy) return t.m_GameObject;
				}
				return null;
			}
			foreach (GameObject go in Engine.ActiveSceneObjects()) if (go.m_Name == name) return go;
			return null;
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in Engine.ActiveSceneObjects()) if (go.m_Tag == tag) return go;
			return null;
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject m_GameObject;
		[NonSerialized] internal bool m_Awoken, m_Started, m_EnableSent;

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject != null ? m_GameObject.m_Transform : null; } }
		public string tag { get { return m_GameObject.tag; } }
		public bool CompareTag(string tag) { return m_GameObject.CompareTag(tag); }

		public Rigidbody rigidbody { get { return m_GameObject.rigidbody; } }
		public Collider collider { get { return m_GameObject.collider; } }
		public Camera camera { get { return m_GameObject.camera; } }

		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }

		public void SendMessage(string methodName) { m_GameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, SendMessageOptions options) { m_GameObject.SendMessage(methodName, options); }
	}

	public class Behaviour : Component
	{
		bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if (mb == null || !m_Awoken || m_Destroyed || !m_GameObject.IsLive || !m_GameObject.activeInHierarchy) return;
				if (value && !m_EnableSent) { m_EnableSent = true; Engine.Call(mb, "OnEnable"); }
				else if (!value && m_EnableSent) { m_EnableSent = false; Engine.Call(mb, "OnDisable"); }
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			IEnumerator routine = Engine.InvokeCoroutineMethod(this, methodName, value);
			return routine == null ? null : Engine.StartCoroutine(this, routine, methodName);
		}

		public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutines(this, co => ReferenceEquals(co.m_Root, routine)); }
		public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, co => co.m_Method == methodName); }
	}
}
