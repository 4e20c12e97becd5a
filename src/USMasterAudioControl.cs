/*
 * Performs one MasterAudio action chosen in the inspector when fired in play mode. It can start or
 * stop a playlist, play a sound in 2D or attached to a transform, fade a playlist, sound group or
 * bus to a volume, or stop a bus or every instance of a sound. Only the fields that the chosen
 * action uses are read.
 */
using UnityEngine;
using JaltaVan;

[USequencerEvent("Privodor/Audio Control")]
[USequencerFriendlyName("Audio Control")]
[USequencerEventHideDuration]
public class USMasterAudioControl : USEventBase 
{
	public enum AudioControlAction
	{
		StartPlaylist,
		StopPlaylist,
		PlaySound,
		Play3DSound,
		FadePlaylistToVolume,
		FadeSoundGroupToVolume,
		FadeBusToVolume,
		StopBus,
		StopAllOfSound,
	}

	public AudioControlAction audioControlAction;

	public string playlistName;
	public string soundName;
	public float targetVolume;
	public float fadeTime;
	public Transform soundTargetFor3D;
	public string busName;

	public override void FireEvent()
	{
		if (!Application.isPlaying)
		{
			return;
		}

		switch (audioControlAction)
		{
			case AudioControlAction.StartPlaylist:
				// Sets the playlist volume to full with a zero-time fade before starting, so a
				// playlist faded down earlier starts audible; the playlist name is also stored on
				// the game manager.
				MasterAudio.FadePlaylistToVolume(1, 0);
				MasterAudio.StartPlaylist(playlistName);
				GameManager.Instance.currentPlaylist = playlistName;
				break;
			case AudioControlAction.StopPlaylist:
				MasterAudio.StopPlaylist(playlistName);
				break;
			case AudioControlAction.PlaySound:
				MasterAudio.PlaySound(soundName, 1, null, 0, null, false, false);
				break;
			case AudioControlAction.Play3DSound:
				MasterAudio.PlaySound3DFollowTransformAndForget(soundName, soundTargetFor3D, 1, null, 0, null);
				break;
			case AudioControlAction.FadePlaylistToVolume:
				MasterAudio.FadePlaylistToVolume(targetVolume, fadeTime);
				break;
			case AudioControlAction.FadeSoundGroupToVolume:
				// Skipped when soundName is empty; the other actions pass their names on
				// unchecked.
				if (!string.IsNullOrEmpty(soundName))
				{
					MasterAudio.FadeSoundGroupToVolume(soundName, targetVolume, fadeTime, null);
				}
				break;
			case AudioControlAction.FadeBusToVolume:
				MasterAudio.FadeBusToVolume(busName, targetVolume, fadeTime, null);
				break;
			case AudioControlAction.StopBus:
				MasterAudio.StopBus(busName);
				// Each stopped bus name is also recorded on the game manager.
				GameManager.Instance.stoppedBusses.Add(busName);
				break;
			case AudioControlAction.StopAllOfSound:
				MasterAudio.StopAllOfSound(soundName);
				break;
		}
	}

	public override void ProcessEvent(float runningTime)
	{
		
	}
}
