// Stand-in for the Unity player loop (engine replacement, no rendering): the Engine host class, object lifecycle,
// messages, coroutines, destruction and level loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Root;
		internal string m_Method;                      // set when started by name
		internal readonly List<IEnumerator> m_Stack = new List<IEnumerator>();
		internal object m_Wait;
		internal int m_Frame;
		internal double m_ResumeTime;
		internal bool m_Done;
		internal Coroutine() { }
	}

	public static class Engine
	{
		sealed class Level { public Action build; }
		sealed class Load { public Level level; public bool additive; public AsyncOperation op; }
		struct Timed { public Object obj; public double due; }

		static readonly List<GameObject> s_Objects = new List<GameObject>();   // every GameObject (scene, pending, prefab), creation order
		static readonly List<GameObject> s_Pending = new List<GameObject>();
		static readonly List<Object> s_DestroyQueue = new List<Object>();
		static readonly List<Timed> s_Timed = new List<Timed>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly Dictionary<int, Level> s_LevelsByIndex = new Dictionary<int, Level>();
		static readonly Dictionary<string, Level> s_LevelsByName = new Dictionary<string, Level>();
		static readonly List<Load> s_Loads = new List<Load>();
		internal static readonly Dictionary<string, Object> s_Resources = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		static readonly List<string> s_Log = new List<string>();
		static bool s_InFrame;
		static int s_Building, s_Loading;

		// ------------------------------------------------------------------ host API

		public static event Action<string> LogWritten;
		public static List<string> Log { get { return s_Log; } }
		public static bool QuitRequested { get; internal set; }

		public static void Write(string line)
		{
			s_Log.Add(line);
			Action<string> h = LogWritten;
			if (h != null) h(line);
		}

		public static void RegisterLevel(int index, string name, Action build)
		{
			Level l = new Level { build = build };
			s_LevelsByIndex[index] = l;
			if (name != null) s_LevelsByName[name] = l;
		}

		public static void MarkPrefab(GameObject go)
		{
			if (go == null) return;
			go.m_Prefab = true;
			ClearPending(go);
		}

		static void ClearPending(GameObject go)
		{
			go.m_Pending = false;
			foreach (Transform c in go.m_Transform.m_Children) ClearPending(c.m_GameObject);
		}

		public static void RegisterResource(string path, Object asset)
		{
			s_Resources[path] = asset;
			if (asset is GameObject) MarkPrefab((GameObject)asset);
		}

		public static void Reset()
		{
			foreach (GameObject go in s_Objects)
			{
				go.m_Destroyed = true;
				foreach (Component c in go.m_Components) c.m_Destroyed = true;
			}
			s_Objects.Clear(); s_Pending.Clear(); s_DestroyQueue.Clear(); s_Timed.Clear(); s_Coroutines.Clear();
			s_LevelsByIndex.Clear(); s_LevelsByName.Clear(); s_Loads.Clear(); s_Resources.Clear(); s_Log.Clear();
			s_InFrame = false; s_Building = s_Loading = 0;
			QuitRequested = false;
			Resources.ResetCache();
			Time.ResetTime();
			Input.ResetInput();
			Screen.ResetScreen();
			GUI.ResetLabels();
			PlayerPrefs.Reload();
			Physics.Reset();
		}

		// One frame: Start (before each component's first update), FixedUpdate, physics, Update, coroutines, navigation,
		// animators, LateUpdate, visibility, OnGUI, then end-of-frame destroys and level loads.
		public static void Step(float deltaTime)
		{
			if (s_InFrame) throw new InvalidOperationException("Engine.Step called from inside a frame.");
			s_InFrame = true;
			try
			{
				Time.BeginFrame(deltaTime);
				Input.BeginFrame();
				FlushPending();
				// FixedUpdate and the physics step run exactly once per Step here, whatever
				// deltaTime is, whereas Unity runs them zero or more times per frame to keep a
				// fixed timestep.
				RunPass("FixedUpdate");
				Guard(Physics.Step);
				RunPass("Update");
				RunCoroutines();
				Guard(() => NavMeshAgent.StepAll(Time.deltaTime));
				Guard(() => Animator.StepAll(Time.deltaTime));
				RunPass("LateUpdate");
				UpdateVisibility();
				// OnGUI gets one call per frame here, whereas Unity calls it at least twice per
				// frame (for the layout and repaint events) and again for each input event.
				RunPass("OnGUI");
				EndOfFrame();
			}
			finally { s_InFrame = false; }
		}

		static void Guard(Action a) { try { a(); } catch (Exception e) { LogException(e); } }

		internal static void LogException(Exception e)
		{
			if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			Write("[Error] " + e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
		}

		// ------------------------------------------------------------------ object registry

		internal static void AddNew(GameObject go)
		{
			s_Objects.Add(go);
			if (s_Building > 0 || !s_InFrame) { go.m_Pending = true; s_Pending.Add(go); }
		}

		internal static void AddClone(GameObject root)
		{
			List<GameObject> tree = new List<GameObject>();
			Gather(root, tree);
			foreach (GameObject go in tree)
			{
				s_Objects.Add(go);
				foreach (Component c in go.m_Components) Cloner.ApplyDefaults(c);
				if (s_Building > 0) { go.m_Pending = true; s_Pending.Add(go); }
			}
			if (s_Building == 0) Refresh(root, false);
		}

		static void Gather(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (Transform c in go.m_Transform.m_Children) Gather(c.m_GameObject, list);
		}

		// Scene GameObjects that are active in the hierarchy, in creation order (a snapshot).
		internal static IEnumerable<GameObject> ActiveSceneObjects()
		{
			foreach (GameObject go in s_Objects.ToArray())
				if (go.InScene && go.activeInHierarchy) yield return go;
		}

		internal static IEnumerable<Object> SceneObjects(Type type)
		{
			bool wantGameObject = type.IsAssignableFrom(typeof(GameObject));
			foreach (GameObject go in ActiveSceneObjects())
			{
				if (wantGameObject) yield return go;
				foreach (Component c in go.m_Components.ToArray())
					if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}

		// Objects created while a level is built or by the host between frames enter the world here, in creation order.
		static void FlushPending()
		{
			while (s_Pending.Count > 0)
			{
				GameObject[] list = s_Pending.ToArray();
				s_Pending.Clear();
				foreach (GameObject go in list)
				{
					if (!go.m_Pending) continue;
					go.m_Pending = false;
					if (!go.IsLive || !go.activeInHierarchy) continue;
					foreach (Component c in go.m_Components.ToArray())
					{
						if (!go.IsLive || !go.activeInHierarchy) break;
						if (!c.m_Destroyed) AwakeAndEnable(c);
					}
				}
			}
		}

		// ------------------------------------------------------------------ lifecycle

		internal static void AwakeAndEnable(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null) { c.m_Awoken = true; return; }
			if (!c.m_Awoken) { c.m_Awoken = true; Call(mb, "Awake"); }
			if (!c.m_EnableSent && !c.m_Destroyed && mb.enabled && c.m_GameObject.activeInHierarchy)
			{
				c.m_EnableSent = true;
				Call(mb, "OnEnable");
			}
		}

		// Called after go's active-in-hierarchy state changed: Awake/OnEnable (then OnBecameVisible, unless the tree is only
		// entering the scene: that one is sent at render time) or OnBecameInvisible/OnDisable down the tree.
		internal static void Refresh(GameObject go, bool visibility = true)
		{
			if (!go.IsLive) return;
			if (go.activeInHierarchy) Activate(go, visibility); else Deactivate(go);
		}

		static void Activate(GameObject go, bool visibility)
		{
			foreach (Component c in go.m_Components.ToArray())
			{
				if (!go.IsLive || !go.activeInHierarchy) return;
				if (!c.m_Destroyed && c.m_GameObject == go) AwakeAndEnable(c);
			}
			if (visibility && !go.m_Visible && IsRendered(go))
			{
				go.m_Visible = true;
				Send(go, "OnBecameVisible", null, false, SendMessageOptions.DontRequireReceiver);
			}
			foreach (Transform t in go.m_Transform.m_Children.ToArray())
			{
				GameObject child = t.m_GameObject;
				if (child.IsLive && child.activeInHierarchy) Activate(child, visibility);
			}
		}

		/// <summary>
		/// Rendered here means only an enabled Renderer on an object active in the hierarchy,
		/// whereas Unity sends OnBecameVisible and OnBecameInvisible according to whether any
		/// camera, the editor's scene view included, sees the renderer.
		/// </summary>
		static bool IsRendered(GameObject go)
		{
			Renderer r = go.GetComponent<Renderer>();
			return r != null && r.enabled && go.activeInHierarchy;
		}

		static void Deactivate(GameObject go)
		{
			if (go.m_Visible) { go.m_Visible = false; Send(go, "OnBecameInvisible", null, false, SendMessageOptions.DontRequireReceiver, true); }
			foreach (Component c in go.m_Components.ToArray())
			{
				if (c.m_EnableSent && !c.m_Destroyed) { c.m_EnableSent = false; Call((MonoBehaviour)c, "OnDisable"); }
				if (c is MonoBehaviour) StopCoroutines((MonoBehaviour)c, co => true);
			}
			foreach (Transform t in go.m_Transform.m_Children.ToArray()) Deactivate(t.m_GameObject);
		}

		static bool Runs(Component c)
		{
			return !c.m_Destroyed && c.m_EnableSent && c.m_GameObject.IsLive && c.m_GameObject.activeInHierarchy;
		}

		static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in s_Objects.ToArray())
				if (go.IsLive && go.activeInHierarchy)
					foreach (Component c in go.m_Components)
						if (c is MonoBehaviour && Runs(c)) list.Add((MonoBehaviour)c);
			return list;
		}

		// Start runs once, just before the first FixedUpdate/Update/LateUpdate/OnGUI the component would get.
		static void RunPass(string message)
		{
			List<MonoBehaviour> list = Behaviours();
			foreach (MonoBehaviour mb in list)
				if (!mb.m_Started && Runs(mb)) { mb.m_Started = true; Call(mb, "Start"); }
			foreach (MonoBehaviour mb in list)
				if (mb.m_Started && Runs(mb) && Messages.Find0(mb.GetType(), message) != null) Call(mb, message);
		}

		// Render time (after LateUpdate): OnBecameVisible/OnBecameInvisible for every GameObject whose rendered state
		// (an enabled Renderer, active in the hierarchy) changed since it was last reported.
		static void UpdateVisibility()
		{
			foreach (GameObject go in s_Objects.ToArray())
			{
				if (!go.IsLive) continue;
				bool visible = IsRendered(go);
				if (visible == go.m_Visible) continue;
				go.m_Visible = visible;
				Send(go, visible ? "OnBecameVisible" : "OnBecameInvisible", null, false, SendMessageOptions.DontRequireReceiver, true);
			}
		}

		internal static object Call(MonoBehaviour mb, string message)
		{
			MethodInfo m = Messages.Find0(mb.GetType(), message);
			if (m == null) return null;
			try
			{
				object r = m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, null, null);
				if (r is IEnumerator && message == "Start") mb.StartCoroutine((IEnumerator)r);
				return r;
			}
			catch (Exception e) { LogException(e); return null; }
		}

		// SendMessage: every MonoBehaviour of an active scene object (awake or not yet) with a matching method (any access, inherited).
		internal static void Send(GameObject go, string name, object value, bool hasValue, SendMessageOptions options, bool evenIfInactive = false)
		{
			if (go == null || !go.InScene || (!evenIfInactive && !go.activeInHierarchy)) return;
			bool received = false;
			foreach (Component c in go.m_Components.ToArray())
			{
				if (!(c is MonoBehaviour) || c.m_Destroyed) continue;
				MethodInfo m = Messages.FindFor(c.GetType(), name, value, hasValue);
				if (m == null) continue;
				received = true;
				try { m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new object[] { value }, null); }
				catch (Exception e) { LogException(e); }
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		internal static void Quit()
		{
			if (QuitRequested) return;
			QuitRequested = true;
			foreach (GameObject go in s_Objects.ToArray())
				if (go.IsLive)
					foreach (Component c in go.m_Components.ToArray())
						if (c is MonoBehaviour && c.m_Awoken && !c.m_Destroyed) Call((MonoBehaviour)c, "OnApplicationQuit");
			PlayerPrefs.Save();
		}

		// ------------------------------------------------------------------ destruction

		internal static void QueueDestroy(Object obj, float t)
		{
			if (t > 0f) s_Timed.Add(new Timed { obj = obj, due = Time.s_Time + t });
			else if (!s_DestroyQueue.Contains(obj)) s_DestroyQueue.Add(obj);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null) return;
			GameObject go = obj as GameObject;
			Component comp = obj as Component;
			if (go != null)
			{
				if (go.IsLive) { Deactivate(go); SendDestroy(go); }
				if (go.m_Transform.m_Parent != null) go.m_Transform.m_Parent.m_Children.Remove(go.m_Transform);
				MarkDestroyed(go);
			}
			else if (comp is Transform) Debug.LogError("Destroying the Transform component is not permitted. Destroy the GameObject instead.");
			else if (comp != null)
			{
				MonoBehaviour mb = comp as MonoBehaviour;
				if (mb != null)
				{
					StopCoroutines(mb, co => true);
					if (comp.m_EnableSent) { comp.m_EnableSent = false; Call(mb, "OnDisable"); }
					if (comp.m_Awoken && comp.m_GameObject.IsLive) Call(mb, "OnDestroy");
				}
				comp.m_GameObject.m_Components.Remove(comp);
				comp.m_Destroyed = true;
			}
			else obj.m_Destroyed = true;
		}

		static void SendDestroy(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray())
				if (c is MonoBehaviour && c.m_Awoken && !c.m_Destroyed) Call((MonoBehaviour)c, "OnDestroy");
			foreach (Transform t in go.m_Transform.m_Children.ToArray()) SendDestroy(t.m_GameObject);
		}

		static void MarkDestroyed(GameObject go)
		{
			go.m_Destroyed = true;
			foreach (Component c in go.m_Components) c.m_Destroyed = true;
			foreach (Transform t in go.m_Transform.m_Children) MarkDestroyed(t.m_GameObject);
		}

		static void EndOfFrame()
		{
			for (int i = 0; i < s_Timed.Count; i++)
				if (s_Timed[i].due <= Time.s_Time) { QueueDestroy(s_Timed[i].obj, 0f); s_Timed.RemoveAt(i--); }
			// Queued destroys take effect here, after LateUpdate, the visibility pass and OnGUI,
			// whereas Unity documents that Destroy completes after the current Update loop but
			// before rendering.
			while (s_DestroyQueue.Count > 0)
			{
				Object[] list = s_DestroyQueue.ToArray();
				s_DestroyQueue.Clear();
				foreach (Object o in list) DestroyNow(o);
			}
			foreach (Load l in s_Loads.ToArray()) DoLoad(l);
			s_Objects.RemoveAll(go => go.m_Destroyed);
		}

		// ------------------------------------------------------------------ levels

		internal static AsyncOperation RequestLoad(int index, string name, bool additive)
		{
			Level level;
			if (!(name != null ? s_LevelsByName.TryGetValue(name, out level) : s_LevelsByIndex.TryGetValue(index, out level)))
			{
				Debug.LogError("Level '" + (name ?? index.ToString()) + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return null;
			}
			Load l = new Load { level = level, additive = additive, op = new AsyncOperation() };
			s_Loads.Add(l);
			if (!s_InFrame && s_Loading == 0) DoLoad(l);   // from the host between frames: at once
			return l.op;
		}

		internal static bool IsLoading { get { return s_Loads.Count > 0; } }

		static void DoLoad(Load l)
		{
			s_Loading++;
			try { Build(l); }
			finally { s_Loading--; }
			l.op.isDone = true;
			s_Loads.Remove(l);
		}

		static void Build(Load l)
		{
			if (!l.additive)
			{
				foreach (GameObject go in s_Objects.ToArray())
					if (go.InScene && go.m_Transform.m_Parent == null && !go.m_DontDestroy) DestroyNow(go);
				s_Objects.RemoveAll(go => go.m_Destroyed);
			}
			s_Building++;
			try { l.level.build(); }
			catch (Exception e) { LogException(e); }
			finally { s_Building--; }
			FlushPending();
		}

		// ------------------------------------------------------------------ coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
		{
			if (routine == null) { Debug.LogError("Coroutine couldn't be started because the routine is null."); return null; }
			GameObject go = owner.m_GameObject;
			if (owner.m_Destroyed || !go.InScene || !go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + go.m_Name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { m_Owner = owner, m_Root = routine, m_Method = method };
			co.m_Stack.Add(routine);
			s_Coroutines.Add(co);
			Advance(co);
			return co;
		}

		internal static IEnumerator InvokeCoroutineMethod(MonoBehaviour owner, string methodName, object value)
		{
			MethodInfo m = Messages.FindFor(owner.GetType(), methodName, value, value != null);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return (IEnumerator)m.Invoke(owner, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new object[] { value }, null);
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine co in s_Coroutines)
				if (!co.m_Done && ReferenceEquals(co.m_Owner, owner) && match(co)) co.m_Done = true;
		}

		// Runs the coroutine until its next yield; a yielded IEnumerator runs nested to completion first.
		static void Advance(Coroutine co)
		{
			while (!co.m_Done)
			{
				if (co.m_Stack.Count == 0) { co.m_Done = true; return; }
				IEnumerator top = co.m_Stack[co.m_Stack.Count - 1];
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { LogException(e); co.m_Done = true; return; }
				if (co.m_Done) return;
				if (!more) { co.m_Stack.RemoveAt(co.m_Stack.Count - 1); continue; }
				object y = top.Current;
				if (y is IEnumerator) { co.m_Stack.Add((IEnumerator)y); continue; }
				co.m_Wait = y;
				co.m_Frame = Time.frameCount;
				if (y is WaitForSeconds) co.m_ResumeTime = Time.s_Time + ((WaitForSeconds)y).m_Seconds;
				return;
			}
		}

		static bool Ready(Coroutine co)
		{
			object w = co.m_Wait;
			if (w is Coroutine) return ((Coroutine)w).m_Done;
			if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
			if (Time.frameCount <= co.m_Frame) return false;
			return !(w is WaitForSeconds) || Time.s_Time >= co.m_ResumeTime;
		}

		static void RunCoroutines()
		{
			foreach (Coroutine co in s_Coroutines.ToArray())
			{
				if (co.m_Done) continue;
				GameObject go = co.m_Owner.m_GameObject;
				if (co.m_Owner.m_Destroyed || !go.InScene || !go.activeInHierarchy) { co.m_Done = true; continue; }
				if (Ready(co)) Advance(co);
			}
			s_Coroutines.RemoveAll(co => co.m_Done);
		}
	}

	// Message lookup by name: the most derived declaration wins, any access level.
	internal static class Messages
	{
		static readonly Dictionary<(Type, string), MethodInfo> s_Zero = new Dictionary<(Type, string), MethodInfo>();
		static readonly Dictionary<(Type, string), List<MethodInfo>> s_All = new Dictionary<(Type, string), List<MethodInfo>>();
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static List<MethodInfo> All(Type type, string name)
		{
			List<MethodInfo> list;
			if (s_All.TryGetValue((type, name), out list)) return list;
			list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(Flags))
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1
						&& !list.Exists(x => x.GetBaseDefinition() == m.GetBaseDefinition() && x.GetParameters().Length == m.GetParameters().Length))
						list.Add(m);
			return s_All[(type, name)] = list;
		}

		internal static MethodInfo Find0(Type type, string name)
		{
			MethodInfo found;
			if (!s_Zero.TryGetValue((type, name), out found))
				s_Zero[(type, name)] = found = All(type, name).Find(m => m.GetParameters().Length == 0);
			return found;
		}

		// With a value: a one-parameter method that accepts it, else a parameterless one; without: the reverse.
		internal static MethodInfo FindFor(Type type, string name, object value, bool hasValue)
		{
			MethodInfo zero = null, one = null;
			foreach (MethodInfo m in All(type, name))
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0) { if (zero == null) zero = m; }
				else if (one == null && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))) one = m;
			}
			return hasValue ? one ?? zero : zero ?? one;
		}
	}
}
