// Stand-in for NGUI's Localization and UILocalize (NGUI replacement).
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Text by key in the current language, from the CSV resource "Localization": the header row is
/// KEY then one column per language; each other row is a key then its texts. Loaded on first use
/// (again whenever Resources.Load gives another asset, e.g. after Engine.Reset).
/// </summary>
public static class Localization
{
	static TextAsset mAsset;
	static bool mLoaded;
	static string[] mLanguages = new string[0];
	static Dictionary<string, string[]> mDict = new Dictionary<string, string[]>();
	static int mIndex = -1;

	static void Load()
	{
		// Engine.Reset clears the resource cache, so a new asset here means a fresh start.
		TextAsset asset = Resources.Load("Localization") as TextAsset;
		if (mLoaded && ReferenceEquals(asset, mAsset))
			return;
		mLoaded = true;
		mAsset = asset;
		mLanguages = new string[0];
		mDict = new Dictionary<string, string[]>();
		mIndex = -1;
		if (asset != null)
		{
			ByteReader reader = new ByteReader(asset.bytes);
			BetterList<string> header = reader.ReadCSV();
			if (header != null && header.size > 1)
			{
				mLanguages = new string[header.size - 1];
				for (int i = 1; i < header.size; ++i)
					mLanguages[i - 1] = header[i].Trim();
			}
			for (BetterList<string> row = reader.ReadCSV(); row != null; row = reader.ReadCSV())
			{
				if (row.size == 0 || string.IsNullOrEmpty(row[0]) || mDict.ContainsKey(row[0]))
					continue;
				string[] texts = new string[mLanguages.Length];
				for (int i = 0; i < texts.Length; ++i)
					texts[i] = i + 1 < row.size ? row[i + 1] : "";
				mDict.Add(row[0], texts);
			}
		}
		mIndex = System.Array.IndexOf(mLanguages, PlayerPrefs.GetString("Language", ""));
		if (mIndex < 0 && mLanguages.Length > 0)
			mIndex = 0;
	}

	public static string[] knownLanguages { get { Load(); return mLanguages; } }

	/// <summary>Current language. Setting an unknown one keeps the current; a known one is stored in PlayerPrefs "Language" and relabels every UILocalize.</summary>
	public static string language
	{
		get { Load(); return mIndex >= 0 ? mLanguages[mIndex] : ""; }
		set
		{
			Load();
			int i = System.Array.IndexOf(mLanguages, value);
			if (i < 0)
				return;
			mIndex = i;
			PlayerPrefs.SetString("Language", value);
			foreach (UILocalize loc in Object.FindObjectsOfType<UILocalize>())
				loc.OnLocalize();
		}
	}

	/// <summary>Text of key in the current language (the first language's when empty); the key itself when unknown.</summary>
	public static string Get(string key)
	{
		Load();
		string[] texts;
		if (key == null || mIndex < 0 || !mDict.TryGetValue(key, out texts))
			return key;
		return string.IsNullOrEmpty(texts[mIndex]) ? texts[0] : texts[mIndex];
	}

	public static bool Exists(string key)
	{
		Load();
		return key != null && mDict.ContainsKey(key);
	}
}

/// <summary>Keeps the UILabel (or UISprite name) on its object set to Localization.Get(key).</summary>
public class UILocalize : MonoBehaviour
{
	public string key;

	[System.NonSerialized] bool mStarted;

	/// <summary>Sets the text of the label on this object (or the sprite name of a sprite).</summary>
	public string value
	{
		set
		{
			UILabel label = GetComponent<UILabel>();
			if (label != null)
			{
				label.text = value;
				return;
			}
			UISprite sprite = GetComponent<UISprite>();
			if (sprite != null)
				sprite.spriteName = value;
		}
	}

	void OnEnable()
	{
		if (mStarted)
			OnLocalize();
	}

	void Start()
	{
		mStarted = true;
		OnLocalize();
	}

	/// <summary>Relabels from the key; with no key, the label's current text is taken as the key.</summary>
	public void OnLocalize()
	{
		if (string.IsNullOrEmpty(key))
		{
			UILabel label = GetComponent<UILabel>();
			if (label != null)
				key = label.text;
		}
		if (!string.IsNullOrEmpty(key))
			value = Localization.Get(key);
	}
}
