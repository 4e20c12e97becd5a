/*
 * Maps a float onto a slider as value / maxValue and tints the foreground sprite with overflowTint
 * when the value exceeds maxValue. It also writes the value into an optional label. Start finds
 * the slider among the children when it is unassigned, and takes the sprite from the slider's
 * foreground widget.
 */
using UnityEngine;

public class UpdateSliderWithValue : MonoBehaviour 
{
	public enum SliderValueTypes
	{
		none = -1
	}

	public UISlider slider;
	public UISprite foregroundSprite;
	public UILabel valueLabel;
	public SliderValueTypes valueType;
	public bool roundValue;
	public float maxValue = 1.0f;
	public Color defaultTint = Color.white;
	public Color overflowTint = Color.white;

	/// <summary>
	/// NaN compares unequal to every float, so the first UpdateFloatValue call always applies.
	/// </summary>
	private float floatValue = float.NaN;
	void Start()
	{
		if(!slider)
		{
			slider = GetComponentInChildren<UISlider>();
		}
		if(!slider)
		{
			Debug.LogError("Missing a slider to work with in " + this.name);
			return;
		}
		foregroundSprite = slider.foregroundWidget.GetComponent<UISprite>();
	}

	void Update()
	{
		switch(valueType)
		{
			default:
				break;
		}
	}

	void UpdateSpriteColor()
	{
		if(foregroundSprite != null)
		{
			if(floatValue > maxValue)
			{
				foregroundSprite.color = overflowTint;
			} else
			{
				foregroundSprite.color = defaultTint;
			}
		}
	}

	void UpdateFloatValue(float in_value)
	{
		if(in_value != floatValue)
		{
			floatValue = in_value;
			slider.value = floatValue / maxValue;
			UpdateSpriteColor();

			if(valueLabel != null)
			{
				// Rounding here makes zero print as 0 rather than 0.000.
				if(roundValue || floatValue == 0.0f)
				{
					valueLabel.text = Mathf.RoundToInt(floatValue).ToString();
				} else
				{
					valueLabel.text = floatValue.ToString("0.000");
				}
		}
	}
}
}
