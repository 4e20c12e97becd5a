/*
 * Shows the texture listed for the current localization language on the sibling UITexture, loading
 * it from Resources and resizing the widget to the entry's size. ForceUpdate does nothing unless
 * the language has changed since the last call. When the new entry's path differs from the
 * previous one, the old texture goes to the menu manager to be unloaded on the next frame.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class TextureByLanguageData
{
	[SelectionFromArray("", typeof(MainMenuManager), "languages", "")]
	public string language;
	public string texturePath;
	public Vector2 size;
}
public class LoadTextureByLanguage : MonoBehaviour
{
	public List<TextureByLanguageData> textures = new List<TextureByLanguageData>();

	TextureByLanguageData currentData;
	UITexture texture;

	private string currentShownLanguage = string.Empty;

	void Start ()
	{
		ForceUpdate();
	}

	public void ForceUpdate()
	{
		if(texture == null)
		{
			texture = GetComponent<UITexture>();
		}

		if(currentShownLanguage != Localization.language)
		{
			TextureByLanguageData dataToUse;
			currentShownLanguage = Localization.language;
			dataToUse = textures.Find(p => p.language == currentShownLanguage);

			if(texture.mainTexture != null)
			{
				// On the first language change currentData is null, so a texture already on the
				// widget is always released.
				if(currentData == null || dataToUse.texturePath != currentData.texturePath)
				{
					MainMenuManager.instance.UnloadAssetNextFrame(texture.mainTexture);
					texture.mainTexture = null;
				}
			}

			if(currentData == null || dataToUse.texturePath != currentData.texturePath)
			{
				texture.mainTexture = Resources.Load(dataToUse.texturePath) as Texture;
				texture.width = (int)dataToUse.size.x;
				texture.height = (int)dataToUse.size.y;
			}

			currentData = dataToUse;

		}
	}
}
