/*
 * Contract for objects that receive named custom events with a world origin point and register or
 * unregister themselves.
 */
using UnityEngine;

public interface ICustomEventReceiver
{
	void CheckForIllegalCustomEvents();
	void ReceiveEvent(string customEventName, Vector3 originPoint);
	bool SubscribesToEvent(string customEventName);
	
	void RegisterReceiver();
	void UnregisterReceiver();
}
