/*
 * Extends transform matching so a camera's orthographic size is also copied each frame, in the
 * same direction as position and rotation.
 */
using UnityEngine;

public class MatchOtherCamera: MatchOtherTransform
{
	public Camera otherCamera;
	Camera myCamera;
	public bool matchOrthographicSize = true;

	protected override void Start()
	{
		// Must come before base.Start, because base.Start calls MatchNow, which reads myCamera.
		myCamera = GetComponent<Camera>();
		base.Start();
	}

	protected override void MatchNow()
	{
		base.MatchNow();
		// With this off, only position and rotation are matched.
		if(matchOrthographicSize)
		{
			if(matchingMode == MatchingMode.MyTransformMatchesOtherTransform)
			{
				if(myCamera.orthographicSize != otherCamera.orthographicSize)
				{
					myCamera.orthographicSize = otherCamera.orthographicSize;
				}
			}
			else if(matchingMode == MatchingMode.OtherTransformMatchesMyTransform)
			{
				if(otherCamera.orthographicSize != myCamera.orthographicSize)
				{
					otherCamera.orthographicSize = myCamera.orthographicSize;
				}
			}
		}
	}


}
