// Stand-in for UnityEngine.Object (engine replacement, no rendering): fake-null, Instantiate (serialization-style cloning), Destroy, Find*.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		[NonSerialized] internal string m_Name;
		[NonSerialized] internal bool m_Destroyed;

		public string name
		{
			get { Component c = this as Component; return c != null ? (c.m_GameObject != null ? c.m_GameObject.m_Name : null) : m_Name; }
			set { Component c = this as Component; if (c != null) { if (c.m_GameObject != null) c.m_GameObject.m_Name = value; } else m_Name = value; }
		}

		// A destroyed object compares equal to null and is false in a condition, as in Unity.
		static bool IsNull(Object o) { return (object)o == null || o.m_Destroyed; }
		/// <summary>
		/// Only these operators follow the destroyed-is-null rule: Equals is not overridden, so a
		/// destroyed object's Equals(null) is false here, while Unity's Equals uses the same rule
		/// as ==.
		/// </summary>
		public static bool operator ==(Object x, Object y)
		{
			bool xn = IsNull(x), yn = IsNull(y);
			return xn || yn ? xn && yn : ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public static implicit operator bool(Object exists) { return !IsNull(exists); }

		public override string ToString() { return m_Destroyed ? "null" : name + " (" + GetType().FullName + ")"; }

		public static Object Instantiate(Object original) { return Cloner.Instantiate(original, false, default(Vector3), default(Quaternion)); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Instantiate(original, true, position, rotation); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if (!IsNull(obj)) Engine.QueueDestroy(obj, t); }
		public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) Engine.DestroyNow(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
			if (!IsNull(go)) go.transform.root.gameObject.m_DontDestroy = true;
		}

		public static Object FindObjectOfType(Type type) { foreach (Object o in Engine.SceneObjects(type)) return o; return null; }
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> list = new List<T>();
			foreach (Object o in Engine.SceneObjects(typeof(T))) list.Add((T)o);
			return list.ToArray();
		}

		internal Object ShallowCopy() { return (Object)MemberwiseClone(); }
	}

	// Instantiate following Unity's serialization: for the game's types public and [SerializeField] fields of serializable
	// types; for stand-in types (UnityEngine, Plugins) every instance field except [NonSerialized] ones. References to objects
	// inside the cloned tree are remapped to the clones; [Serializable] classes, structs, lists and arrays are deep-copied.
	internal static class Cloner
	{
		sealed class Plan { public FieldInfo field; public bool standIn; }

		static readonly Dictionary<Type, Plan[]> s_Plans = new Dictionary<Type, Plan[]>();
		static readonly Assembly s_Engine = typeof(Object).Assembly;
		const int MaxDepth = 8;

		internal static bool IsStandIn(Assembly a) { return a == s_Engine || a.GetName().Name == "Plugins"; }

		static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

		static Type ElementType(Type t) { return t.IsArray ? t.GetElementType() : IsList(t) ? t.GetGenericArguments()[0] : null; }

		// Would Unity serialize a field of this type (game-side rule)?
		static bool IsSerializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			Type e = ElementType(t);
			if (e != null) return (!t.IsArray || t.GetArrayRank() == 1) && ElementType(e) == null && IsSerializable(e);
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsPointer) return false;
			if (t.Assembly == s_Engine) return true;
			if (t.Assembly == typeof(object).Assembly || t.IsGenericType) return false;
			return t.IsDefined(typeof(SerializableAttribute), false);
		}

		// A class Unity creates when a serialized field of that type is null.
		static bool IsDataClass(Type t)
		{
			return t.IsClass && !typeof(Object).IsAssignableFrom(t) && t != typeof(string) && ElementType(t) == null
				&& IsSerializable(t) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
		}

		static Plan[] PlanFor(Type t)
		{
			Plan[] plan;
			if (s_Plans.TryGetValue(t, out plan)) return plan;
			List<Plan> list = new List<Plan>();
			for (Type k = t; k != null && k != typeof(object); k = k.BaseType)
			{
				bool standIn = IsStandIn(k.Assembly);
				foreach (FieldInfo f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if (!standIn && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true)) || !IsSerializable(f.FieldType))) continue;
					list.Add(new Plan { field = f, standIn = standIn });
				}
			}
			return s_Plans[t] = list.ToArray();
		}

		// Unity's deserialization never leaves a serialized string, list, array or data class null.
		internal static void ApplyDefaults(object obj, int depth = 0)
		{
			foreach (Plan p in PlanFor(obj.GetType()))
			{
				if (p.standIn) continue;
				Type ft = p.field.FieldType;
				object v = p.field.GetValue(obj);
				if (v == null)
				{
					if (ft == typeof(string)) v = "";
					else if (ft.IsArray) v = Array.CreateInstance(ft.GetElementType(), 0);
					else if (IsList(ft)) v = Activator.CreateInstance(ft);
					else if (depth < 7 && IsDataClass(ft)) { v = Activator.CreateInstance(ft, true); ApplyDefaults(v, depth + 1); }
					if (v != null) p.field.SetValue(obj, v);
				}
				else if (depth < 7 && IsDataClass(ft) && !IsStandIn(ft.Assembly)) ApplyDefaults(v, depth + 1);
			}
		}

		sealed class Context
		{
			public readonly Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			public Object Remap(Object o) { Object c; return (object)o != null && map.TryGetValue(o, out c) ? c : o; }
		}

		internal static Object Instantiate(Object original, bool placed, Vector3 position, Quaternion rotation)
		{
			// Unity throws an ArgumentException with this message for a null original; here it is
			// only logged and null is returned, so the caller goes on with a null clone.
			if (original == null) { Debug.LogError("The Object you want to instantiate is null."); return null; }
			Context ctx = new Context();
			GameObject go = original as GameObject;
			Component comp = original as Component;
			if (go == null && comp == null)
			{
				Object copy = original.ShallowCopy();
				ctx.map[original] = copy;
				CopyFields(original, copy, ctx, 0);
				copy.m_Name = original.m_Name + "(Clone)";
				return copy;
			}
			GameObject src = go ?? comp.gameObject;
			GameObject root = CloneObject(src, null, ctx);
			foreach (KeyValuePair<Object, Object> kv in ctx.map)
				if (kv.Key is Component) CopyFields(kv.Key, kv.Value, ctx, 0);
			Transform rt = root.m_Transform;
			rt.m_LocalPosition = placed ? position : src.transform.position;
			rt.m_LocalRotation = placed ? rotation : src.transform.rotation;
			root.m_Name = src.m_Name + "(Clone)";
			Engine.AddClone(root);
			return ctx.Remap(original);
		}

		static GameObject CloneObject(GameObject src, Transform parent, Context ctx)
		{
			GameObject dst = new GameObject(0, src.m_Name);
			dst.m_ActiveSelf = src.m_ActiveSelf;
			dst.m_Tag = src.m_Tag;
			dst.m_Layer = src.m_Layer;
			ctx.map[src] = dst;
			foreach (Component c in src.m_Components)
			{
				Component n = c is Transform ? dst.m_Transform : (Component)Activator.CreateInstance(c.GetType(), true);
				if (!(c is Transform)) { n.m_GameObject = dst; dst.m_Components.Add(n); }
				ctx.map[c] = n;
			}
			if (parent != null) { dst.m_Transform.m_Parent = parent; parent.m_Children.Add(dst.m_Transform); }
			foreach (Transform child in src.m_Transform.m_Children) CloneObject(child.m_GameObject, dst.m_Transform, ctx);
			return dst;
		}

		static void CopyFields(object src, object dst, Context ctx, int depth)
		{
			foreach (Plan p in PlanFor(src.GetType()))
				p.field.SetValue(dst, CopyValue(p.field.GetValue(src), ctx, depth));
		}

		static object CopyValue(object v, Context ctx, int depth)
		{
			if (v == null) return null;
			if (v is Object) return ctx.Remap((Object)v);
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || depth > MaxDepth) return v;
			if (v is Delegate) return RemapDelegate((Delegate)v, ctx);
			if (t.IsArray && t.GetArrayRank() == 1)
			{
				if (t.GetElementType().IsPrimitive) return ((Array)v).Clone();
				Array a = (Array)v, r = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) r.SetValue(CopyValue(a.GetValue(i), ctx, depth + 1), i);
				return r;
			}
			if (IsList(t))
			{
				IList l = (IList)v, r = (IList)Activator.CreateInstance(t, l.Count);
				foreach (object e in l) r.Add(CopyValue(e, ctx, depth + 1));
				return r;
			}
			if (v is IDictionary && t.Assembly == typeof(object).Assembly)
			{
				IDictionary r = (IDictionary)Activator.CreateInstance(t);
				foreach (DictionaryEntry e in (IDictionary)v) r[e.Key] = CopyValue(e.Value, ctx, depth + 1);
				return r;
			}
			if (t.IsValueType)
			{
				if (t.Assembly == s_Engine || t.Assembly == typeof(object).Assembly) return v;
				object r = Activator.CreateInstance(t);
				CopyFields(v, r, ctx, depth + 1);
				return r;
			}
			if (IsStandIn(t.Assembly) || (t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly))
			{
				object r = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
					? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
				CopyFields(v, r, ctx, depth + 1);
				return r;
			}
			return v;
		}

		// A delegate bound to an object of the cloned tree is re-bound to that object's clone.
		static Delegate RemapDelegate(Delegate d, Context ctx)
		{
			Delegate result = null;
			foreach (Delegate x in d.GetInvocationList())
			{
				Delegate y = x;
				Object target = x.Target as Object;
				if (target != null && !x.Method.IsStatic && !ReferenceEquals(ctx.Remap(target), target))
				{
					try { y = Delegate.CreateDelegate(x.GetType(), ctx.Remap(target), x.Method); } catch (ArgumentException) { }
				}
				result = Delegate.Combine(result, y);
			}
			return result;
		}
	}
}
