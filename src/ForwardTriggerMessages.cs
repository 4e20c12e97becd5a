/*
 * Passes this object's trigger enter, stay and exit events, with the other collider, on to
 * targetObject through SendMessage. A target without matching handlers is accepted.
 */
using UnityEngine;

public class ForwardTriggerMessages : MonoBehaviour
{
	public GameObject targetObject;
	
	void OnTriggerEnter( Collider in_other )
	{
		targetObject.SendMessage( "OnTriggerEnter", in_other, SendMessageOptions.DontRequireReceiver );
	}
	
	void OnTriggerStay( Collider in_other )
	{
		targetObject.SendMessage( "OnTriggerStay", in_other, SendMessageOptions.DontRequireReceiver );
	}
	
	void OnTriggerExit( Collider in_other )
	{
		targetObject.SendMessage( "OnTriggerExit", in_other, SendMessageOptions.DontRequireReceiver );
	}
}
