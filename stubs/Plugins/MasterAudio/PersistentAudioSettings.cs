// Stand-in for DarkTonic MasterAudio's PersistentAudioSettings: music and mixer volumes kept in PlayerPrefs and applied to MasterAudio.
using System.Globalization;
using UnityEngine;

public static class PersistentAudioSettings
{
	const string MusicKey = "MA_MusicVolume", MixerKey = "MA_MixerVolume";

	/// <summary>Music volume (null: never set). Setting it sets MasterAudio.PlaylistMasterVolume.</summary>
	public static float? MusicVolume
	{
		get { return Read(MusicKey); }
		set { Store(MusicKey, value); MasterAudio.PlaylistMasterVolume = value ?? 1f; }
	}

	/// <summary>Sound effects (mixer) volume (null: never set). Setting it sets MasterAudio.MasterVolumeLevel.</summary>
	public static float? MixerVolume
	{
		get { return Read(MixerKey); }
		set { Store(MixerKey, value); MasterAudio.MasterVolumeLevel = value ?? 1f; }
	}

	static float? Read(string key)
	{
		float v;
		if (PlayerPrefs.HasKey(key) && float.TryParse(PlayerPrefs.GetString(key), NumberStyles.Float, CultureInfo.InvariantCulture, out v))
			return v;
		return null;
	}

	static void Store(string key, float? value)
	{
		if (value.HasValue)
			PlayerPrefs.SetString(key, value.Value.ToString("R", CultureInfo.InvariantCulture));
		else
			PlayerPrefs.DeleteKey(key);
	}
}
