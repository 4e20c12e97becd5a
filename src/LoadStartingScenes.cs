/*
 * Checks each GUI pass for expansion file paths and requests a fetch only once while the main or
 * patch path is missing. Once either path exists, it starts a coroutine that additively loads the
 * menu and main scenes, then notifies the menu manager.
 */
using UnityEngine;
using System.Collections;

public class LoadStartingScenes : MonoBehaviour
{
	public GameObject startupImage;

	bool obbLoaded = false;
	bool loadingStarted = false;
	bool fetchingObb = false;

	void SetQualitySettingsBasedOnResolution ()
	{
	}

	void Start ()
	{
	}

	void OnGUI ()
	{
		string expPath = GooglePlayDownloader.GetExpansionFilePath ();
		if (expPath == null) {
			GUI.Label (new Rect (10, 10, Screen.width - 10, 20), 
			           "External storage is not available to fetch expansion file!");
		} else {
			string mainPath = GooglePlayDownloader.GetMainOBBPath (expPath);
			string patchPath = GooglePlayDownloader.GetPatchOBBPath (expPath);

			if (mainPath == null || patchPath == null) {
				if (!fetchingObb) {
					fetchingObb = true;
					GooglePlayDownloader.FetchOBB ();
				}
			}

			if (mainPath != null || patchPath != null) {
				obbLoaded = true;
			}
		}
	}

	void Update ()
	{
		// loadingStarted stops the coroutine from starting again on later frames while obbLoaded
		// stays true.
		if (obbLoaded && !loadingStarted) {
			loadingStarted = true;
			StartCoroutine (DoScenesLoading ());
		}
	}

	IEnumerator DoScenesLoading ()
	{
		yield return null;
		Resources.UnloadUnusedAssets ();

		yield return null;
		Application.LoadLevelAdditive ("menu");
		// Yields each frame until the additive menu load finishes, so the startup image stays up
		// until then.
		while (Application.isLoadingLevel) {
			yield return null;
		}

		yield return null;
		Destroy (startupImage);

		Application.LoadLevelAdditiveAsync ("main");
		while (Application.isLoadingLevel) {
			yield return null;
		}

		GameManager.Instance.canPlayAnimEventSounds = true;
		FindObjectOfType<MainMenuManager> ().OnMainSceneLoaded ();
	}
}
