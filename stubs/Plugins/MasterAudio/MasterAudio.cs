// Stand-in for DarkTonic MasterAudio (audio manager plug-in): keeps the audio state (playlist, volumes, fades, playing sounds) with no sound device.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
	// An empty namespace is not emitted into the assembly; this marker makes `using DarkTonic.MasterAudio;` resolve in Game.
	internal static class NamespaceMarker { }
}

/// <summary>
/// Static front of an audio state kept by one hidden MasterAudio object (created on demand, kept across level loads,
/// gone with Engine.Reset). Fades advance each frame by Time.deltaTime. Every call is written to the log as "[MasterAudio] ...".
/// Sounds stay in PlayingSounds until stopped (there is no clip length).
/// </summary>
public class MasterAudio : MonoBehaviour
{
	public class PlayingSound
	{
		public string name;
		public Transform follow;                 // 3D sounds: the transform followed, else null
		public float delay;
	}

	class Fade
	{
		public string key;                       // "playlist", "g:<group>", "b:<bus>", or null (fade-out of sounds)
		public float from, to, length, elapsed;
		public List<PlayingSound> sounds;        // fade-out: the sounds to stop at the end
		public Action done;
	}

	static MasterAudio instance;

	string playlist;
	float playlistMasterVolume = 1f, masterVolumeLevel = 1f;
	readonly Dictionary<string, float> volumes = new Dictionary<string, float>();
	readonly List<Fade> fades = new List<Fade>();
	readonly List<PlayingSound> sounds = new List<PlayingSound>();
	readonly List<string> stoppedBuses = new List<string>();

	static MasterAudio State
	{
		get
		{
			if (instance == null)
			{
				GameObject go = new GameObject("MasterAudio");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<MasterAudio>();
				instance.playlistMasterVolume = PersistentAudioSettings.MusicVolume ?? 1f;
				instance.masterVolumeLevel = PersistentAudioSettings.MixerVolume ?? 1f;
			}
			return instance;
		}
	}

	static void Write(string line) { Engine.Write("[MasterAudio] " + line); }
	static string F(float v) { return v.ToString(System.Globalization.CultureInfo.InvariantCulture); }

	// ---- observation (read-only; defaults when nothing was called yet) ----
	public static string CurrentPlaylistName { get { return instance == null ? null : instance.playlist; } }
	public static float PlaylistVolume { get { return Volume("playlist"); } }
	public static float GetGroupVolume(string sType) { return Volume("g:" + sType); }
	public static float GetBusVolume(string busName) { return Volume("b:" + busName); }
	public static IList<PlayingSound> PlayingSounds { get { return instance == null ? new List<PlayingSound>().AsReadOnly() : instance.sounds.AsReadOnly(); } }
	public static IList<string> StoppedBuses { get { return instance == null ? new List<string>().AsReadOnly() : instance.stoppedBuses.AsReadOnly(); } }
	/// <summary>Music volume multiplier (PersistentAudioSettings.MusicVolume).</summary>
	public static float PlaylistMasterVolume
	{
		get { return instance == null ? (PersistentAudioSettings.MusicVolume ?? 1f) : instance.playlistMasterVolume; }
		set { State.playlistMasterVolume = value; }
	}
	/// <summary>Sound effects volume multiplier (PersistentAudioSettings.MixerVolume).</summary>
	public static float MasterVolumeLevel
	{
		get { return instance == null ? (PersistentAudioSettings.MixerVolume ?? 1f) : instance.masterVolumeLevel; }
		set { State.masterVolumeLevel = value; }
	}

	static float Volume(string key)
	{
		float v;
		return instance != null && instance.volumes.TryGetValue(key, out v) ? v : 1f;
	}

	// ---- sounds ----
	public static void PlaySound(string sType, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null, bool isChaining = false, bool isSingleSubscribedPlay = false)
	{
		Write("PlaySound " + sType);
		Add(sType, null, delaySoundTime);
	}

	public static void PlaySound3DFollowTransform(string sType, Transform sourceTrans, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null)
	{
		Write("PlaySound3DFollowTransform " + sType + " " + (sourceTrans == null ? "null" : sourceTrans.name));
		Add(sType, sourceTrans, delaySoundTime);
	}

	public static void PlaySound3DFollowTransformAndForget(string sType, Transform sourceTrans, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null)
	{
		Write("PlaySound3DFollowTransformAndForget " + sType + " " + (sourceTrans == null ? "null" : sourceTrans.name));
		Add(sType, sourceTrans, delaySoundTime);
	}

	static void Add(string sType, Transform follow, float delay)
	{
		State.sounds.Add(new PlayingSound { name = sType, follow = follow, delay = delay });
	}

	public static void StopAllOfSound(string sType)
	{
		Write("StopAllOfSound " + sType);
		State.sounds.RemoveAll(s => s.name == sType);
	}

	public static void FadeOutAllOfSound(string sType, float fadeTime)
	{
		Write("FadeOutAllOfSound " + sType + " " + F(fadeTime));
		StartFade(null, 1f, 0f, fadeTime, null, State.sounds.FindAll(s => s.name == sType));
	}

	// ---- groups and buses ----
	public static void SetGroupVolume(string sType, float volumeLevel)
	{
		Write("SetGroupVolume " + sType + " " + F(volumeLevel));
		StartFade("g:" + sType, 0f, volumeLevel, 0f, null, null);
	}

	public static void FadeSoundGroupToVolume(string sType, float newVolume, float fadeTime, Action completionCallback = null)
	{
		Write("FadeSoundGroupToVolume " + sType + " " + F(newVolume) + " " + F(fadeTime));
		StartFade("g:" + sType, GetGroupVolume(sType), newVolume, fadeTime, completionCallback, null);
	}

	public static void SetBusVolumeByName(string busName, float newVolume)
	{
		Write("SetBusVolumeByName " + busName + " " + F(newVolume));
		StartFade("b:" + busName, 0f, newVolume, 0f, null, null);
	}

	public static void FadeBusToVolume(string busName, float newVolume, float fadeTime, Action completionCallback = null)
	{
		Write("FadeBusToVolume " + busName + " " + F(newVolume) + " " + F(fadeTime));
		StartFade("b:" + busName, GetBusVolume(busName), newVolume, fadeTime, completionCallback, null);
	}

	/// <summary>Stops what plays on the bus; there is no group-to-bus routing here, so it only records the bus in StoppedBuses.</summary>
	public static void StopBus(string busName)
	{
		Write("StopBus " + busName);
		if (!State.stoppedBuses.Contains(busName))
			State.stoppedBuses.Add(busName);
	}

	// ---- playlist ----
	public static void StartPlaylist(string playlistName)
	{
		Write("StartPlaylist " + playlistName);
		State.playlist = playlistName;
	}

	public static void StopPlaylist(string playlistControllerName)
	{
		Write("StopPlaylist " + playlistControllerName);
		State.playlist = null;
	}

	public static void FadePlaylistToVolume(float targetVolume, float fadeTime)
	{
		Write("FadePlaylistToVolume " + F(targetVolume) + " " + F(fadeTime));
		StartFade("playlist", PlaylistVolume, targetVolume, fadeTime, null, null);
	}

	public static void FadeAllPlaylistsToVolume(float targetVolume, float fadeTime)
	{
		Write("FadeAllPlaylistsToVolume " + F(targetVolume) + " " + F(fadeTime));
		StartFade("playlist", PlaylistVolume, targetVolume, fadeTime, null, null);
	}

	// ---- fades ----
	static void StartFade(string key, float from, float to, float length, Action done, List<PlayingSound> fadingSounds)
	{
		MasterAudio s = State;
		if (key != null)
			s.fades.RemoveAll(f => f.key == key);    // a new fade replaces the running one
		Fade fade = new Fade { key = key, from = from, to = to, length = length, done = done, sounds = fadingSounds };
		if (length <= 0f)
			s.Finish(fade);
		else
			s.fades.Add(fade);
	}

	void Finish(Fade fade)
	{
		if (fade.key != null)
			volumes[fade.key] = fade.to;
		if (fade.sounds != null)
			sounds.RemoveAll(fade.sounds.Contains);
		if (fade.done != null)
			fade.done();
	}

	void Awake()
	{
		if (instance == null)
			instance = this;
	}

	void Update()
	{
		foreach (Fade fade in fades.ToArray())
		{
			fade.elapsed += Time.deltaTime;
			if (fade.elapsed < fade.length)
			{
				if (fade.key != null)
					volumes[fade.key] = Mathf.Lerp(fade.from, fade.to, fade.elapsed / fade.length);
				continue;
			}
			fades.Remove(fade);
			Finish(fade);
		}
	}
}
