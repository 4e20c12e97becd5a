// Stand-in for NGUI's NGUITools and NGUIMath (NGUI replacement).
using UnityEngine;

public static class NGUITools
{
	/// <summary>New empty child of parent, on the parent's layer, with a reset local pose.</summary>
	public static GameObject AddChild(GameObject parent)
	{
		GameObject go = new GameObject();
		Attach(parent, go);
		return go;
	}

	/// <summary>Instantiates prefab under parent, on the parent's layer, with a reset local pose.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab) as GameObject;
		if (go != null)
			Attach(parent, go);
		return go;
	}

	static void Attach(GameObject parent, GameObject go)
	{
		if (parent == null)
			return;
		Transform t = go.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		go.layer = parent.layer;
	}
}

public static class NGUIMath
{
	/// <summary>World-space bounds of the enabled widgets under trans (active ones); trans.position with zero size when none.</summary>
	public static Bounds CalculateAbsoluteWidgetBounds(Transform trans)
	{
		return Calculate(null, trans, trans.position);
	}

	/// <summary>Bounds of the enabled widgets under content, in relativeTo's local space.</summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content)
	{
		return Calculate(relativeTo, content, relativeTo.InverseTransformPoint(content.position));
	}

	static Bounds Calculate(Transform relativeTo, Transform content, Vector3 fallback)
	{
		bool any = false;
		Vector3 min = Vector3.zero, max = Vector3.zero;
		foreach (UIWidget w in content.GetComponentsInChildren<UIWidget>())
		{
			if (!w.enabled)
				continue;
			Bounds b = w.CalculateBounds();
			for (int i = 0; i < 4; ++i)
			{
				Vector3 p = w.transform.TransformPoint(new Vector3((i & 1) == 0 ? b.min.x : b.max.x, (i & 2) == 0 ? b.min.y : b.max.y, 0f));
				if (relativeTo != null)
					p = relativeTo.InverseTransformPoint(p);
				min = any ? Vector3.Min(min, p) : p;
				max = any ? Vector3.Max(max, p) : p;
				any = true;
			}
		}
		if (!any)
			return new Bounds(fallback, Vector3.zero);
		Bounds r = new Bounds();
		r.SetMinMax(min, max);
		return r;
	}
}
