using UnityEngine;
using JaltaVan;

/// <summary>
/// Opens the given storage as the game's current storage when the event fires; an empty field
/// closes the current one.
/// </summary>
[USequencerFriendlyName("Set current storage")]
[USequencerEvent("Privodor/Set current storage")]
[USequencerEventHideDuration]
public class USSetCurrentStorage : USEventBase
{
	public StorageArea storageArea;

	public override void FireEvent()
	{
		if (!Application.isPlaying)
		{
			return;
		}

		GameManager.Instance.SetCurrentStorage(storageArea);
	}

	public override void ProcessEvent(float deltaTime)
	{
		
	}
}
