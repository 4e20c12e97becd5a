/*
 * Relays this object's mouse and click-touch callbacks to targetObject by the same method names
 * through SendMessage. A target with no matching method is not an error.
 */
using UnityEngine;

public class ForwardMouseMessages : MonoBehaviour
{
	public GameObject targetObject;
	
	void OnMouseDown()
	{
		targetObject.SendMessage( "OnMouseDown", SendMessageOptions.DontRequireReceiver );
	}
	
	void OnMouseUpAsButton()
	{
		targetObject.SendMessage( "OnMouseUpAsButton", SendMessageOptions.DontRequireReceiver );
	}
	
	void OnPressedClickTouch()
	{
		targetObject.SendMessage( "OnPressedClickTouch", SendMessageOptions.DontRequireReceiver );
	}
	
	void OnReleasedClickTouch()
	{
		targetObject.SendMessage( "OnReleasedClickTouch", SendMessageOptions.DontRequireReceiver );
	}
}
