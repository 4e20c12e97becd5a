using UnityEngine;

/// <summary>
/// Reset any attached tween components when object is enabled
/// </summary>
public class ResetTweensOnActivate : MonoBehaviour
{
	/// <summary>
	/// Every tweener on this object restarts forward from its start value each time the object is
	/// enabled.
	/// </summary>
	void OnEnable()
	{
		UITweener[] tweenList = GetComponents<UITweener>();
		for (int i = 0; i < tweenList.Length; ++i)
		{
			tweenList[i].ResetToBeginning();
			tweenList[i].Play(true);
		}
	}
}
