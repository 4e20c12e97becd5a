/*
 * Keeps a label showing a game value chosen by valueType: either the available resource count for
 * the allowed carryable or the believers count. Update does nothing while freezeUpdates is set or
 * before the main scene has loaded, and each path writes the label only when its cached value
 * changes.
 */
using UnityEngine;

public class UpdateLabelWithValue : MonoBehaviour {
	public enum LabelValueTypes
	{
		none = -1,
		wasteAvailable = 0,
		followers = 1
	}

	public UILabel label;
	public LabelValueTypes valueType;
	[HideInInspector]
	public bool freezeUpdates = false;
	
	// avoid garbage
	private int intValue = int.MaxValue;
	/// <summary>
	/// Starting at -1 means a first count of zero or more always differs and gets written.
	/// </summary>
	private int currentDisplayedCount = -1;

	void Start()
	{
		if(!label)
		{
			label = GetComponentInChildren<UILabel>();
		}
		if(!label)
		{
			Debug.LogError("Missing a label to work with in " + this.name);
		}
	}
	
	void Update () 
	{
		if(freezeUpdates)
		{
			return;
		}
		
		if(!MainMenuManager.instance.mainSceneLoaded)
		{
			return;
		}
		
		switch(valueType)
		{
			case LabelValueTypes.wasteAvailable:
				UpdateWithIntegerValue(GameManager.Instance.GetAvailableResourceCount(GameManager.Instance.currentAllowedCarryable));
				break;
			case LabelValueTypes.followers:
				int believersCount = GameManager.Instance.GetBelieversCount();
				if(believersCount != currentDisplayedCount)
				{
					currentDisplayedCount = believersCount;
					UpdateWithStringValue(currentDisplayedCount.ToString());
				}
				break;
		}
	}

	public void UpdateWithIntegerValue(int in_value, bool in_hideIfZero = false)
	{
		if(in_value != intValue)
		{
			intValue = in_value;
			label.text = in_value.ToString();

			// On request, direct children are shown only for nonzero values; a child is toggled
			// only when its state differs.
			if(in_hideIfZero)
			{
				bool show = in_value != 0;
				foreach(Transform child in transform)
				{
					if(child.gameObject.activeSelf != show)
					{
						child.gameObject.SetActive(show);
					}
				}
			}
		}
	}

	void UpdateWithStringValue(string in_value)
	{
		if(label.text != in_value)
		{
			label.text = in_value;
		}
	}
}
