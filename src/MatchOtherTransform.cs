/*
 * Copies world position and rotation from one transform to the other, once in Start and again
 * every Update. The direction depends on matchingMode, and scale is never copied. Subclasses
 * override MatchNow to match more.
 */
using UnityEngine;

public class MatchOtherTransform : MonoBehaviour
{
	public enum MatchingMode {MyTransformMatchesOtherTransform, OtherTransformMatchesMyTransform}

	public Transform otherTransform;
	public MatchingMode matchingMode;
	// Use this for initialization
	protected virtual void Start ()
	{
		MatchNow();
	}

	// Update is called once per frame
	void Update ()
	{
		MatchNow();
	}

	protected virtual void MatchNow()
	{
		// Only one direction runs per call, chosen by matchingMode.
		if(matchingMode == MatchingMode.MyTransformMatchesOtherTransform)
		{
			transform.position = otherTransform.position;
			transform.rotation = otherTransform.rotation;
		}
		else if(matchingMode == MatchingMode.OtherTransformMatchesMyTransform)
		{
			otherTransform.position = transform.position;
			otherTransform.rotation = transform.rotation;
		}
	}
}
