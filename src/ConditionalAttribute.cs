/*
 * PropertyAttribute that parses up to three "key:value" strings into the conditions dictionary,
 * which is all the data it carries.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ConditionalAttribute : PropertyAttribute
{
	public Dictionary<string, string>	conditions = new Dictionary<string, string>();

	public ConditionalAttribute( string in_condition1 )
	{
		AddCondition(in_condition1);
	}
	public ConditionalAttribute( string in_condition1, string in_condition2 )
	{
		AddCondition(in_condition1);
		AddCondition(in_condition2);
	}
	public ConditionalAttribute( string in_condition1, string in_condition2, string in_condition3 )
	{
		AddCondition(in_condition1);
		AddCondition(in_condition2);
		AddCondition(in_condition3);
	}

	private void AddCondition( string in_condition )
	{
		if( in_condition.Length == 0 )
		{
			return;
		}

		// A string with no colon, or with more than one such as "a:b:c", does not split into
		// exactly two parts and is dropped; for a repeated key the first value stays.
		string[] split = in_condition.Split(new char[]{':'});
		if( split.Length != 2 )
		{
			return;
		}

		if( conditions.ContainsKey( split[0] ) )
		{
			return;
		}

		conditions.Add( split[0], split[1] );
	}
}
