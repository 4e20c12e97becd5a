// Stand-in for NGUI's UIButton, UIProgressBar, UISlider, UIGrid, UIScrollView, UIDragScrollView and UIAnchor (NGUI replacement).
using System.Collections.Generic;
using UnityEngine;

/// <summary>Runs onClick when the OnClick message reaches it (NGUI's input sends it on a tap).</summary>
public class UIButton : MonoBehaviour
{
	public List<EventDelegate> onClick = new List<EventDelegate>();

	public void OnClick()
	{
		if (!enabled)
			return;
		EventDelegate.Execute(onClick);
	}
}

/// <summary>A 0..1 value; onChange runs on every change, with current set to this bar.</summary>
public class UIProgressBar : MonoBehaviour
{
	/// <summary>The bar whose onChange callbacks are running.</summary>
	public static UIProgressBar current;

	public UIWidget foregroundWidget;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	float mValue = 1f;

	public float value
	{
		get { return mValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == mValue)
				return;
			mValue = v;
			UIProgressBar before = current;
			current = this;
			EventDelegate.Execute(onChange);
			current = before;
		}
	}
}

public class UISlider : UIProgressBar { }

/// <summary>Lays out its children in a row of cells.</summary>
public class UIGrid : MonoBehaviour
{
	void Start() { Reposition(); }

	/// <summary>Places the active children in 200-unit cells, in sibling order, keeping each one's z.</summary>
	public void Reposition()
	{
		int x = 0;
		foreach (Transform t in transform)
			if (t != null && t.gameObject.activeSelf)
				t.localPosition = new Vector3(200f * x++, 0f, t.localPosition.z);
	}
}

/// <summary>
/// Sits on a UIPanel's object and moves it (shifting the panel's clipOffset the other way, so the
/// clip region stays put) to scroll the widgets under it through the clip region.
/// </summary>
public class UIScrollView : MonoBehaviour
{
	[System.NonSerialized] bool mSpring;
	[System.NonSerialized] Vector3 mSpringTarget;

	public UIPanel panel { get { return GetComponent<UIPanel>(); } }

	/// <summary>Bounds of the content in this object's local space.</summary>
	public Bounds bounds { get { return NGUIMath.CalculateRelativeWidgetBounds(transform, transform); } }

	Vector4 Clip()
	{
		UIPanel p = panel;
		return p != null ? p.finalClipRegion : new Vector4(0f, 0f, Screen.width, Screen.height);
	}

	/// <summary>True when the content is taller than the clip region (the view scrolls vertically).</summary>
	public bool shouldMove
	{
		get
		{
			Bounds b = bounds;
			Vector4 c = Clip();
			return b.size.y > c.w + 0.001f;
		}
	}

	/// <summary>Moves the content by offset (local space); the clip region keeps its place.</summary>
	public void MoveRelative(Vector3 offset)
	{
		transform.localPosition += offset;
		UIPanel p = panel;
		if (p != null)
			p.clipOffset = new Vector2(p.clipOffset.x - offset.x, p.clipOffset.y - offset.y);
	}

	/// <summary>Scroll-wheel style move: a negative delta moves the content up, Scroll(1) down by a quarter of the clip region.</summary>
	public void Scroll(float delta)
	{
		if (!enabled || !gameObject.activeInHierarchy || delta == 0f || !shouldMove)
			return;
		mSpring = false;
		Vector4 c = Clip();
		MoveRelative(new Vector3(0f, -delta * 0.25f * c.w, 0f));
	}

	/// <summary>Offset that brings the content back inside the clip region (or to cover it when larger).</summary>
	Vector3 ConstrainOffset()
	{
		Bounds b = bounds;
		Vector4 c = Clip();
		return new Vector3(0f, Constrain(b.min.y, b.max.y, c.y - c.w * 0.5f, c.y + c.w * 0.5f), 0f);
	}

	static float Constrain(float min, float max, float clipMin, float clipMax)
	{
		bool larger = max - min > clipMax - clipMin;
		if (larger ? min > clipMin : min < clipMin)
			return clipMin - min;
		if (larger ? max < clipMax : max > clipMax)
			return clipMax - max;
		return 0f;
	}

	/// <summary>Pulls the content back inside the clip region (at once, or springing when not instant); true if it had to.</summary>
	public bool RestrictWithinBounds(bool instant)
	{
		Vector3 off = ConstrainOffset();
		if (off.sqrMagnitude < 0.0001f)
			return false;
		if (instant)
		{
			mSpring = false;
			MoveRelative(off);
		}
		else
		{
			mSpring = true;
			mSpringTarget = transform.localPosition + off;
		}
		return true;
	}

	/// <summary>Puts the content's top edge on the clip region's.</summary>
	public void ResetPosition()
	{
		Bounds b = bounds;
		Vector4 c = Clip();
		mSpring = false;
		MoveRelative(new Vector3(0f, (c.y + c.w * 0.5f) - b.max.y, 0f));
	}

	void Update()
	{
		if (!mSpring)
			return;
		Vector3 rest = mSpringTarget - transform.localPosition;
		if (rest.sqrMagnitude < 0.01f)
		{
			mSpring = false;
			MoveRelative(rest);
		}
		else
		{
			MoveRelative(rest * Mathf.Min(1f, 13f * Time.deltaTime));
		}
	}
}

/// <summary>Marks a widget as a drag handle of a scroll view (the nearest one above when not set).</summary>
public class UIDragScrollView : MonoBehaviour
{
	UIScrollView mScrollView;

	public UIScrollView scrollView
	{
		get { if (mScrollView == null) mScrollView = GetComponentInParent<UIScrollView>(); return mScrollView; }
		set { mScrollView = value; }
	}
}

public class UIAnchor : MonoBehaviour
{
	public enum Side { BottomLeft, Left, TopLeft, Top, TopRight, Right, BottomRight, Bottom }
}
