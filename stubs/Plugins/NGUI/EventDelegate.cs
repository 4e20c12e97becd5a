// Stand-in for NGUI's EventDelegate (NGUI replacement): a serializable "call this method on this behaviour".
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Stores the target behaviour and the method NAME, so a cloned prefab's delegate points at the
/// clone's behaviour (the cloner remaps the target). Execute calls the method by reflection.
/// </summary>
[System.Serializable]
public class EventDelegate
{
	public delegate void Callback();

	public MonoBehaviour target;
	public string methodName;

	/// <summary>Only for callbacks whose target is not a MonoBehaviour (lambdas, static methods); not cloned.</summary>
	[System.NonSerialized] Callback mCached;

	public EventDelegate(Callback call) { Set(call); }

	void Set(Callback call)
	{
		MonoBehaviour mb = call != null ? call.Target as MonoBehaviour : null;
		if (mb != null)
		{
			target = mb;
			methodName = call.Method.Name;
		}
		else
		{
			mCached = call;
		}
	}

	/// <summary>Runs the callback; false when there is nothing to run (no method, or its target was destroyed).</summary>
	public bool Execute()
	{
		if (target != null && !string.IsNullOrEmpty(methodName))
		{
			for (System.Type t = target.GetType(); t != null; t = t.BaseType)
			{
				MethodInfo m = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public
					| BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
				if (m == null)
					continue;
				try
				{
					m.Invoke(m.IsStatic ? null : target, null);
				}
				catch (TargetInvocationException e)
				{
					System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				}
				return true;
			}
			Debug.LogError("EventDelegate: " + target.GetType().Name + " has no method " + methodName + "()");
			return false;
		}
		if (mCached != null && (object)target == null)
		{
			mCached();
			return true;
		}
		return false;
	}

	bool Matches(Callback call)
	{
		if (call == null)
			return false;
		if (mCached != null)
			return mCached == call;
		return (object)call.Target == target && call.Method.Name == methodName;
	}

	/// <summary>Appends the callback unless it is already in the list.</summary>
	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		if (list == null)
			return null;
		foreach (EventDelegate d in list)
			if (d != null && d.Matches(callback))
				return d;
		EventDelegate ed = new EventDelegate(callback);
		list.Add(ed);
		return ed;
	}

	/// <summary>Runs every delegate in order.</summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null)
			return;
		for (int i = 0; i < list.Count; ++i)
			if (list[i] != null)
				list[i].Execute();
	}
}
