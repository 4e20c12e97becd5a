// Stand-in for NGUI's UIButton, UIProgressBar, UISlider, UIGrid, UIScrollView, UIDragScrollView and UIAnchor (NGUI replacement).
using System.Collections.Generic;
using UnityEngine;

/// <summary>Runs onClick when the OnClick message reaches it (NGUI's input sends it on a tap).</summary>
public class UIButton : MonoBehaviour
{
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	public bool isEnabled { get { return enabled; } set { enabled = value; } }

	public void OnClick()
	{
		if (!enabled)
			return;
		UIButton before = current;
		current = this;
		EventDelegate.Execute(onClick);
		current = before;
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

/// <summary>Lays out its children in cells.</summary>
public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	/// <summary>Cells per row (Horizontal) or column (Vertical); 0 = a single line.</summary>
	public int maxPerLine;
	/// <summary>Order by name instead of sibling order.</summary>
	public bool sorted;
	public bool hideInactive = true;
	public bool repositionNow;

	void Start() { Reposition(); }

	void Update()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	/// <summary>Places the children (active ones only with hideInactive) in cells, keeping each one's z.</summary>
	public void Reposition()
	{
		List<Transform> list = new List<Transform>();
		foreach (Transform t in transform)
			if (t != null && (!hideInactive || t.gameObject.activeSelf))
				list.Add(t);
		if (sorted)
			list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		int x = 0, y = 0;
		foreach (Transform t in list)
		{
			float z = t.localPosition.z;
			t.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * x, -cellHeight * y, z)
				: new Vector3(cellWidth * y, -cellHeight * x, z);
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
	}
}

/// <summary>
/// Sits on a UIPanel's object and moves it (shifting the panel's clipOffset the other way, so the
/// clip region stays put) to scroll the widgets under it through the clip region.
/// </summary>
public class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal, Vertical, Unrestricted }

	public Movement movement = Movement.Vertical;
	/// <summary>Scroll(1) moves the content by scrollWheelFactor clip-region heights (widths when horizontal).</summary>
	public float scrollWheelFactor = 0.25f;

	[System.NonSerialized] bool mSpring;
	[System.NonSerialized] Vector3 mSpringTarget;

	public UIPanel panel { get { return GetComponent<UIPanel>(); } }

	/// <summary>Bounds of the content in this object's local space.</summary>
	public Bounds bounds { get { return NGUIMath.CalculateRelativeWidgetBounds(transform, transform); } }

	bool canMoveX { get { return movement != Movement.Vertical; } }
	bool canMoveY { get { return movement != Movement.Horizontal; } }

	Vector4 Clip()
	{
		UIPanel p = panel;
		return p != null ? p.finalClipRegion : new Vector4(0f, 0f, Screen.width, Screen.height);
	}

	/// <summary>True when the content is larger than the clip region along a movable axis.</summary>
	public bool shouldMove
	{
		get
		{
			Bounds b = bounds;
			Vector4 c = Clip();
			return (canMoveX && b.size.x > c.z + 0.001f) || (canMoveY && b.size.y > c.w + 0.001f);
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

	/// <summary>Scroll-wheel style move: a negative delta moves the content up (vertical) or left (horizontal).</summary>
	public void Scroll(float delta)
	{
		if (!enabled || !gameObject.activeInHierarchy || delta == 0f || !shouldMove)
			return;
		mSpring = false;
		Vector4 c = Clip();
		if (movement == Movement.Horizontal)
			MoveRelative(new Vector3(delta * scrollWheelFactor * c.z, 0f, 0f));
		else
			MoveRelative(new Vector3(0f, -delta * scrollWheelFactor * c.w, 0f));
	}

	/// <summary>Offset that brings the content back inside the clip region (or to cover it when larger).</summary>
	Vector3 ConstrainOffset()
	{
		Bounds b = bounds;
		Vector4 c = Clip();
		Vector3 off = Vector3.zero;
		if (canMoveX)
			off.x = Constrain(b.min.x, b.max.x, c.x - c.z * 0.5f, c.x + c.z * 0.5f);
		if (canMoveY)
			off.y = Constrain(b.min.y, b.max.y, c.y - c.w * 0.5f, c.y + c.w * 0.5f);
		return off;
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

	/// <summary>Puts the content's top (vertical) / left (horizontal) edge on the clip region's.</summary>
	public void ResetPosition()
	{
		Bounds b = bounds;
		Vector4 c = Clip();
		Vector3 off = Vector3.zero;
		if (canMoveX)
			off.x = (c.x - c.z * 0.5f) - b.min.x;
		if (canMoveY)
			off.y = (c.y + c.w * 0.5f) - b.max.y;
		mSpring = false;
		MoveRelative(off);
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
	public enum Side { BottomLeft, Left, TopLeft, Top, TopRight, Right, BottomRight, Bottom, Center }

	public Side side = Side.Center;
}
