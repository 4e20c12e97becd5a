/*
 * Passes the visibility callbacks Unity sends to this object's renderer on to the assigned
 * SingleWaste.
 */
using UnityEngine;

public class VisibilityForwarder : MonoBehaviour
{
	public SingleWaste	targetObject;

	private void OnBecameVisible()
	{
		targetObject.OnBecameVisible();
	}

	private void OnBecameInvisible()
	{
		targetObject.OnBecameInvisible();
	}
}
