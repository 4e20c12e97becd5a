/*
 * A UITexture that loads its texture from Resources when enabled in play mode and hands it to the
 * menu manager for unloading when disabled. Both steps need a resource name and the static
 * allowLoadDynamicTextures switch.
 */
using UnityEngine;

public class UIDynamicLoadTexture : UITexture 
{	
	public string textureResourceToDynamicallyLoad = null;
	public bool pixelPerfectTextureToDynamicallyLoad = false;
	private bool appQuitting = false;


	public static bool allowLoadDynamicTextures = false;

	protected override void OnEnable()
	{
		base.OnEnable ();
		if(Application.isPlaying && !string.IsNullOrEmpty(textureResourceToDynamicallyLoad) && allowLoadDynamicTextures)
		{
			mainTexture = Resources.Load(textureResourceToDynamicallyLoad) as Texture;
			if(mainTexture != null && pixelPerfectTextureToDynamicallyLoad)
			{
				MakePixelPerfect();
			}
		}
	}

	void OnApplicationQuit()
	{
		// The disable that follows quitting checks this flag and skips the unload call.
		appQuitting = true;
	}
	
	protected override void OnDisable()
	{
		base.OnDisable ();

		
		if(!appQuitting && Application.isPlaying && !string.IsNullOrEmpty(textureResourceToDynamicallyLoad) && allowLoadDynamicTextures)
		{
			MainMenuManager.instance.UnloadAssetNextFrame(mainTexture);
			mainTexture = null;
		}
	}
}
