/*
 * Options popup that loads music and effects volumes from PlayerPrefs into two sliders, writes
 * back any change as an integer step from 0 to 10, reapplies audio through GameManager, and cycles
 * languages. Activation enlarges the touch colliders, raises MainMenuManager's optionsOpen flag
 * and shows the main menu button only during play. Closing saves PlayerPrefs and returns to the
 * main menu or to the game depending on inMenus.
 */
using UnityEngine;

public class OptionsPanel : BasePanel
{
	public UISlider musicVolumeSlider;
	public UISlider sfxVolumeSlider;
	public GameObject clearButton;
	public GameObject mainMenuButton;
	public GameObject closeButton;
	public GameObject musicSliderThumb;
	public GameObject sfxSliderThumb;
	public GameObject languageLeft;
	public GameObject langagueRight;
	public GameObject musicSlider;
	public GameObject sfxSlider;

	/// <summary>
	/// readyToAcceptSliderInput blocks slider callbacks outside an activation; updatedOnce makes
	/// the language buttons ignore input until one Update has run after activation.
	/// </summary>
	bool readyToAcceptSliderInput = false;
	bool updatedOnce = false;

	protected override void OnActivate()
	{
		// Disable autoResize on all
		mainMenuButton.GetComponent<UIWidget>().autoResizeBoxCollider 	=	false;
		// Set to 200x200
		mainMenuButton.GetComponent<BoxCollider>().size					=	new Vector3(200f, 200f, 0f);

		// Disable autoResize on all
		closeButton.GetComponent<UIWidget>().autoResizeBoxCollider 	=	false;
		// Set to 200x200
		closeButton.GetComponent<BoxCollider>().size				=	new Vector3(200f, 200f, 0f);

		// Disable autoResize on all
		musicSliderThumb.GetComponent<UIWidget>().autoResizeBoxCollider	=	false;
		// Set to 200x200
		musicSliderThumb.GetComponent<BoxCollider>().size				=	new Vector3(200f, 200f, 0f);

		// Disable autoResize on all
		sfxSliderThumb.GetComponent<UIWidget>().autoResizeBoxCollider	=	false;
		// Set to 200x200
		sfxSliderThumb.GetComponent<BoxCollider>().size					=	new Vector3(200f, 200f, 0f);

		// Disable autoResize on all
		languageLeft.GetComponent<UIWidget>().autoResizeBoxCollider 	=	false;
		// Set to 200x200
		languageLeft.GetComponent<BoxCollider>().size					=	new Vector3(200f, 200f, 0f);

		// Disable autoResize on all
		langagueRight.GetComponent<UIWidget>().autoResizeBoxCollider 	=	false;
		// Set to 200x200
		langagueRight.GetComponent<BoxCollider>().size					=	new Vector3(200f, 200f, 0f);

		// Enlarge colliders
		musicSlider.GetComponent<BoxCollider>().size					=	new Vector3(500f, 200f, 0f);
		sfxSlider.GetComponent<BoxCollider>().size						=	new Vector3(500f, 200f, 0f);

		MainMenuManager.instance.optionsOpen = true;

		mainMenuButton.SetActive(!MainMenuManager.instance.inMenus);
		updatedOnce = false;

		base.OnActivate();

		// Stored values run 0 to 10 with 10 as default, so a missing key gives a full slider of
		// 1.0; readyToAcceptSliderInput is raised only after these assignments, so change
		// callbacks they raise return early.
		musicVolumeSlider.value = UnityEngine.PlayerPrefs.GetInt("MusicVolume", 10) / 10.0f;
		sfxVolumeSlider.value = UnityEngine.PlayerPrefs.GetInt("SFXVolume", 10) / 10.0f;

		readyToAcceptSliderInput = true;

		//only show the clear savegame button when there is a savegame
		clearButton.SetActive(SaveGameManager.HasValidSavegame(SaveGameManager.savegameName));
	}

	protected override void Update()
	{
		base.Update();

		updatedOnce = true;
	}

	protected override void OnDeactivate()
	{
		MainMenuManager.instance.optionsOpen = false;
		readyToAcceptSliderInput = false;
		
		base.OnDeactivate();
	}

	public void OnMusicSliderChange()
	{
		if (readyToAcceptSliderInput == false)
		{
			return;
		}

		// Slider 0..1 maps to 0..10 by flooring, e.g. 0.73 gives 7 and only 1.0 gives 10; prefs
		// are written and audio reapplied only when that step differs from the stored one.
		int newMusicVol = Mathf.FloorToInt(UIProgressBar.current.value * 10);

		if (newMusicVol != UnityEngine.PlayerPrefs.GetInt("MusicVolume", 10))
		{
			UnityEngine.PlayerPrefs.SetInt("MusicVolume", newMusicVol);

			GameManager.Instance.ApplyAudioSettings();
		}
	}

	public void OnSFXSliderChange()
	{
		if (readyToAcceptSliderInput == false)
		{
			return;
		}

		int newSFXVol = Mathf.FloorToInt(UIProgressBar.current.value * 10);

		if (newSFXVol != UnityEngine.PlayerPrefs.GetInt("SFXVolume", 10))
		{
			UnityEngine.PlayerPrefs.SetInt("SFXVolume", newSFXVol);

			GameManager.Instance.ApplyAudioSettings();

			// The click plays only when the step changes, not on every slider movement.
			PlaySound_Click();
		}
	}

	public void OnLeftLanguageButton()
	{
		if (updatedOnce == false)
		{
			return;
		}

		PlaySound_Click();

		GameManager.Instance.CycleLanguageLeft();
	}

	public void OnRightLanguageButton()
	{
		if (updatedOnce == false)
		{
			return;
		}

		PlaySound_Click();

		GameManager.Instance.CycleLanguageRight();
	}

	public void OnCloseButton()
	{
		PlaySound_Back();
		UnityEngine.PlayerPrefs.Save();
		
		// In menus the main menu panel is shown again; during play HidePanel returns to the game.
		// The popup is hidden in both cases.
		if (MainMenuManager.instance.inMenus == true)
		{
			MainMenuManager.instance.ShowPanel<MainMenuPanel>();
			MainMenuManager.instance.HidePopupPanel();
		}
		else
		{
			MainMenuManager.instance.HidePanel();
			MainMenuManager.instance.HidePopupPanel();
		}
	}

	public void OnMainMenuButton()
	{
		PlaySound_Back();
		UnityEngine.PlayerPrefs.Save();
		
		MainMenuManager.instance.ShowPanel<MainMenuPanel>();
		MainMenuManager.instance.HidePopupPanel();
	}

	public void OnClearButton()
	{
		// Opens a confirmation popup over this panel; the clear button is active only when a valid
		// savegame exists.
		MainMenuManager.instance.ShowPanelAsPopup<ConfirmationPanel>();
	}

	protected override void OnBackButton()
	{
		OnCloseButton();
	}

}
