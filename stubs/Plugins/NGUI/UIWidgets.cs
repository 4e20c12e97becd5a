// Stand-in for NGUI's UIRect, UIWidget, UILabel, UISprite, UITexture and UIPanel (NGUI replacement, draws nothing).
using UnityEngine;

/// <summary>Common base of widgets and panels: alpha and the enable hooks.</summary>
public abstract class UIRect : MonoBehaviour
{
	public abstract float alpha { get; set; }

	protected virtual void OnEnable() { }
	protected virtual void OnDisable() { }
}

/// <summary>A rectangle of width x height around its pivot, with a colour.</summary>
public class UIWidget : UIRect
{
	public enum Pivot { Top, Center }

	public Pivot pivot = Pivot.Center;
	/// <summary>While true, the BoxCollider on this object follows the widget's size.</summary>
	public bool autoResizeBoxCollider;
	protected Color mColor = Color.white;
	protected int mWidth = 100;
	protected int mHeight = 100;

	public Color color { get { return mColor; } set { mColor = value; } }
	public override float alpha { get { return mColor.a; } set { mColor.a = value; } }

	public int width { get { return mWidth; } set { mWidth = Mathf.Max(0, value); ResizeCollider(); } }
	public virtual int height { get { return mHeight; } set { mHeight = Mathf.Max(0, value); ResizeCollider(); } }

	public virtual Texture mainTexture { get { return null; } set { } }

	/// <summary>Local bounds of the widget's rectangle, placed by the pivot.</summary>
	public virtual Bounds CalculateBounds()
	{
		float h = height;
		return new Bounds(new Vector3(0f, pivot == Pivot.Top ? -0.5f * h : 0f, 0f), new Vector3(mWidth, h, 0f));
	}

	/// <summary>Snaps the position to whole units and the scale to +/-1.</summary>
	public virtual void MakePixelPerfect()
	{
		Vector3 p = transform.localPosition;
		transform.localPosition = new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), Mathf.Round(p.z));
		Vector3 s = transform.localScale;
		transform.localScale = new Vector3(s.x < 0f ? -1f : 1f, s.y < 0f ? -1f : 1f, 1f);
	}

	protected void ResizeCollider()
	{
		if (!autoResizeBoxCollider)
			return;
		BoxCollider box = GetComponent<BoxCollider>();
		if (box == null)
			return;
		Bounds b = CalculateBounds();
		box.center = b.center;
		box.size = new Vector3(b.size.x, b.size.y, 0f);
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		ResizeCollider();
	}

	protected virtual void Update()
	{
		ResizeCollider();
	}
}

/// <summary>Text widget. Its height follows its line count (16 units a line).</summary>
public class UILabel : UIWidget
{
	string mText = "";

	public string text { get { return mText; } set { mText = value ?? ""; ResizeCollider(); } }

	public int lineCount { get { return string.IsNullOrEmpty(mText) ? 0 : mText.Split('\n').Length; } }

	public override int height
	{
		get { return lineCount * 16; }
		set { }
	}
}

public class UISprite : UIWidget
{
	public string spriteName;
}

public class UITexture : UIWidget
{
	Texture mTexture;

	public override Texture mainTexture { get { return mTexture; } set { mTexture = value; } }

	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		if (mTexture != null && mTexture.width > 0 && mTexture.height > 0)
		{
			mWidth = mTexture.width;
			mHeight = mTexture.height;
			ResizeCollider();
		}
	}
}

/// <summary>Groups widgets: an alpha, a depth that orders panels, and a clip region that bounds scroll views.</summary>
public class UIPanel : UIRect
{
	public enum Clipping { None, SoftClip }

	public int depth;
	public Clipping clipping = Clipping.None;
	/// <summary>Clip rectangle in local space: centre x, y and size z (width), w (height).</summary>
	public Vector4 baseClipRegion;
	/// <summary>Shift of the clip region, kept opposite to the panel's moves by UIScrollView.</summary>
	public Vector2 clipOffset;
	float mAlpha = 1f;

	public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }

	/// <summary>Clip region in local space as (centre x, centre y, width, height); the screen when not clipping.</summary>
	public Vector4 finalClipRegion
	{
		get
		{
			if (clipping == Clipping.None)
				return new Vector4(clipOffset.x, clipOffset.y, Screen.width, Screen.height);
			return new Vector4(baseClipRegion.x + clipOffset.x, baseClipRegion.y + clipOffset.y, baseClipRegion.z, baseClipRegion.w);
		}
	}

	/// <summary>NGUI rebuilds its draw calls here; nothing is drawn, so there is nothing to rebuild.</summary>
	public void Refresh() { }
}
