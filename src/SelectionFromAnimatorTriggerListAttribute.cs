/*
 * Marker PropertyAttribute with no data; being applied is all it carries.
 */
using UnityEngine;

public class SelectionFromAnimatorTriggerListAttribute : PropertyAttribute
{
	public	SelectionFromAnimatorTriggerListAttribute()
	{
	}
}
