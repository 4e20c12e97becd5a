/*
 * PropertyAttribute naming an object, a component type, an array member and an optional sub-value
 * member; Wonder uses it to pick a GameManager research name.
 */
using UnityEngine;
using System;

public class SelectionFromArrayAttribute : PropertyAttribute
{
	public string	objectName = string.Empty;
	public Type		componentType;
	public string	arrayName = string.Empty;
	public string	subValue;
	
	public SelectionFromArrayAttribute( string in_objectName, Type in_componentType, string in_arrayName, string in_subValue = ""  )
	{
		objectName = in_objectName;
		componentType = in_componentType;
		arrayName = in_arrayName;
		subValue = in_subValue;
	}
}
