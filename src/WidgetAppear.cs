/*
 * Plays an appear animation on a UI widget. The widget is reparented under a generated pivot, and
 * the pivot's scale, rotation and position are tweened, along with the alpha of the widgets
 * beneath it. Start puts the pivot at the edge or corner of the widget bounds named by anchorSide,
 * so scale and rotation grow from that point, then starts the tweens. BeginTweens does nothing
 * until Start has run. Later enables restart every tween when resetOnActivate is set.
 */
using UnityEngine;
using System.Collections.Generic;

public class WidgetAppear : MonoBehaviour
{
	public enum AppearCurveType
	{
		Linear,
		Overshoot
	}

	public bool resetOnActivate = true;
	public UIAnchor.Side anchorSide = UIAnchor.Side.Left;
	public float delay = 0.0f;
	public bool useRealTime = false;
	/// <summary>
	/// Widgets under this transform are left out of the fade.
	/// </summary>
	[Conditional("useAlpha:true")] public Transform alphaIgnoreParent = null;

	// Scale
	public bool		useScale		= true;
	[Conditional("useScale:true")] public float				scaleDuration				= 0.3f;
	/// <summary>
	/// This scale goes on the pivot, not the widget; the default squashes only X, so the widget
	/// unfolds horizontally.
	/// </summary>
	[Conditional("useScale:true")] public Vector3			startingScale				= new Vector3(0.01f, 1.0f, 1.0f);
	[Conditional("useScale:true")] public AppearCurveType	scaleCurveType				= AppearCurveType.Overshoot;
	[Conditional("useScale:true", "scaleCurveType:Overshoot")] public float		scaleOvershootTime			= 0.7f;
	[Conditional("useScale:true", "scaleCurveType:Overshoot")] public float		scaleOvershootValue			= 1.1f;

	// Alpha
	public bool 	useAlpha = true;
	[Conditional("useAlpha:true")] public float 	alphaDuration = 0.2f;
	[Conditional("useAlpha:true")] public float 	finalAlpha = 1.0f;
	
	// Position
	public bool		useOffset		= false;
	[Conditional("useOffset:true")] public float			offsetDuration				= 0.2f;
	[Conditional("useOffset:true")] public Vector3			startingOffset				= Vector3.zero;
	[Conditional("useOffset:true")] public AppearCurveType 	offsetCurveType				= AppearCurveType.Linear;
	[Conditional("useOffset:true", "offsetCurveType:Overshoot")] public float		offsetOvershootTime			= 0.7f;
	[Conditional("useOffset:true", "offsetCurveType:Overshoot")] public float		offsetOvershootValue		= 1.1f;
	private TweenPosition positionTween = null;
	/// <summary>
	/// This is the pivot's rest position, which the offset tween returns to.
	/// </summary>
	private Vector3 startingLocalPosition = Vector3.zero;

	// Rotation
	public bool		useRotation		= false;
	[Conditional("useRotation:true")] public float			rotationDuration			= 0.2f;
	[Conditional("useRotation:true")] public Vector3		startingRotation			= Vector3.zero;
	[Conditional("useRotation:true")] public Vector3		targetRotation				= Vector3.zero;
	[Conditional("useRotation:true")] public AppearCurveType rotationCurveType			= AppearCurveType.Overshoot;
	[Conditional("useRotation:true", "rotationCurveType:Overshoot")] public float		rotationOvershootTime		= 0.7f;
	[Conditional("useRotation:true", "rotationCurveType:Overshoot")] public float		rotationOvershootValue		= 1.1f;
	private TweenRotation rotationTween = null;
	private TweenScale scaleTween = null;

	/// <summary>
	/// Holds the game objects carrying widgets, each listed once even when it has several widgets.
	/// </summary>
	private List<GameObject> alphaObjects = new List<GameObject>();
	/// <summary>
	/// These are the tweens from the latest BeginTweens, kept so SetFinalAlpha can retarget them.
	/// </summary>
	private List<TweenAlpha> alphaTweens = new List<TweenAlpha>();
	private GameObject parentObject = null;
	private bool started = false;

	/// <summary>
	/// Overshoot builds a three-key curve 0 → in_value at in_time → 1; with 0.7 and 1.1 a tween's
	/// progress reaches 1.1 at 70% of its duration and settles at 1 by the end. Linear and any
	/// other type give a straight 0-to-1 line and ignore the extra arguments.
	/// </summary>
	public static AnimationCurve GetCurveForType(AppearCurveType in_type, float in_time = 0.0f, float in_value = 0.0f)
	{
		AnimationCurve curve;
		switch(in_type){
			case AppearCurveType.Overshoot:
				curve = new AnimationCurve(new Keyframe(0.0f, 0.0f), new Keyframe(in_time, in_value), new Keyframe(1.0f, 1.0f));
				break;
			case AppearCurveType.Linear:
			default:
				curve = AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 1.0f);
				break;
		}
		return curve;
	}

	private void Start()
	{
		Bounds widgetBounds = NGUIMath.CalculateAbsoluteWidgetBounds(transform);
		Vector3 targetPosition = widgetBounds.center;
		// For TopLeft, half the width is subtracted and half the height added, moving the center
		// to the top-left corner; Center changes neither axis.
		if(anchorSide == UIAnchor.Side.Left || anchorSide == UIAnchor.Side.BottomLeft || anchorSide == UIAnchor.Side.TopLeft)
		{
			targetPosition.x -= widgetBounds.size.x / 2.0f;
		} else if(anchorSide == UIAnchor.Side.Right || anchorSide == UIAnchor.Side.BottomRight || anchorSide == UIAnchor.Side.TopRight)
		{
			targetPosition.x += widgetBounds.size.x / 2.0f;
		}
		if(anchorSide == UIAnchor.Side.Top || anchorSide == UIAnchor.Side.TopLeft || anchorSide == UIAnchor.Side.TopRight)
		{
			targetPosition.y += widgetBounds.size.y / 2.0f;
		} else if(anchorSide == UIAnchor.Side.Bottom || anchorSide == UIAnchor.Side.BottomLeft || anchorSide == UIAnchor.Side.BottomRight)
		{
			targetPosition.y -= widgetBounds.size.y / 2.0f;
		}

		// The pivot is created as a sibling, and this object is then moved under it. The widget
		// keeps its world placement, while pivot scale and rotation act around the anchor point.
		parentObject = NGUITools.AddChild(transform.parent.gameObject);
		parentObject.name = "WidgetAppearParent";
		parentObject.transform.position = targetPosition;
		parentObject.transform.localScale = Vector3.one;
		parentObject.transform.localRotation = Quaternion.identity;
		transform.parent = parentObject.transform;

		if(useScale)
		{
			parentObject.transform.localScale = startingScale;
		}
		if(useOffset)
		{
			startingLocalPosition = parentObject.transform.localPosition;
		}
		if(useAlpha)
		{
			foreach (UIWidget widget in GetComponentsInChildren<UIWidget>())
			{
				if(!alphaObjects.Contains(widget.gameObject))
				{
					if(alphaIgnoreParent != null && widget.transform.IsChildOf(alphaIgnoreParent))
					{
						continue;
					}
					alphaObjects.Add(widget.gameObject);
				}
			}
		}
		
		// OnEnable runs before Start on first activation, so tweens can only begin from here on.
		started = true;
		BeginTweens();
	}
	
	private void BeginTweens()
	{
		if(!started)
			return;

		if(useScale)
		{
			BeginTweenScale();
		}
		if(useRotation)
		{
			BeginTweenRotation();
		}
		if(useOffset)
		{
			BeginTweenPosition();
		}
		if(useAlpha)
		{
			alphaTweens.Clear();
			// Destroyed game objects compare equal to null in Unity, so this drops widgets
			// destroyed since Start.
			alphaObjects.RemoveAll(x => x == null);
			foreach(GameObject alphaObject in alphaObjects)
			{
				TweenAlpha tween = BeginTweenAlpha(alphaObject);
				alphaTweens.Add(tween);
			}
		}
		
	}

	private void BeginTweenScale()
	{
		scaleTween = TweenScale.Begin(parentObject, scaleDuration, Vector3.one);
		scaleTween.from = startingScale;
		scaleTween.animationCurve = GetCurveForType(scaleCurveType, scaleOvershootTime, scaleOvershootValue);
		scaleTween.delay = delay;
		scaleTween.ignoreTimeScale = useRealTime;
		// Sampling at 0 applies the start pose at once, so nothing shows in its final state while
		// the delay runs; the other Begin methods do the same.
		scaleTween.Sample(0.0f, false);
	}

	private void BeginTweenRotation()
	{
		rotationTween = TweenRotation.Begin(parentObject, rotationDuration, Quaternion.Euler(targetRotation));
		rotationTween.from = startingRotation;
		rotationTween.animationCurve = GetCurveForType(rotationCurveType, rotationOvershootTime, rotationOvershootValue);
		rotationTween.delay = delay;
		rotationTween.ignoreTimeScale = useRealTime;
		rotationTween.useLerp = false;
		rotationTween.Sample(0.0f, false);
		
	}

	private void BeginTweenPosition()
	{
		// The pivot moves from startingLocalPosition + startingOffset back to its rest position.
		positionTween = TweenPosition.Begin(parentObject, offsetDuration, startingLocalPosition);
		positionTween.from = startingLocalPosition + startingOffset;
		positionTween.animationCurve = GetCurveForType(offsetCurveType, offsetOvershootTime, offsetOvershootValue);
		positionTween.delay = delay;
		positionTween.ignoreTimeScale = useRealTime;
		positionTween.Sample(0.0f, false);
	}

	private TweenAlpha BeginTweenAlpha(GameObject in_gameObject)
	{
		// Each object fades from fully transparent to finalAlpha.
		TweenAlpha tween = TweenAlpha.Begin(in_gameObject, alphaDuration, finalAlpha);
		tween.from = 0.0f;
		tween.delay = delay;
		tween.ignoreTimeScale = useRealTime;
		tween.Sample(0.0f, false);
		return tween;
	}

	/// <summary>
	/// Changes the fade target both for later runs and for the tweens from the last run, whose end
	/// value is rewritten in place.
	/// </summary>
	public void SetFinalAlpha(float in_alpha)
	{
		finalAlpha = in_alpha;
		alphaTweens.ForEach(x => x.to = finalAlpha);
	}

	/// <summary>
	/// Restarts every enabled tween from its starting pose; before Start has run it does nothing.
	/// </summary>
	public void ResetAndPlay()
	{
		BeginTweens();
	}

	private void OnEnable()
	{
		if(resetOnActivate)
		{
			ResetAndPlay();
		}
	}
}
