/*
 * Marker PropertyAttribute with no data; being applied is all it carries.
 */
using UnityEngine;

public class PrefabOnlyAttribute : PropertyAttribute
{
	public PrefabOnlyAttribute()
	{
	}
}
