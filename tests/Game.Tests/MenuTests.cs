// The menus as a player uses them: splash, main menu, play and resume, options, clear save, links, credits, back.
using System.Linq;
using UnityEngine;
using JaltaVan;
using Player;
using Xunit;

public class MenuTests : GameTest
{
	/// <summary>
	/// Reads MainMenuManager.instance on every use instead of caching it.
	/// </summary>
	static MainMenuManager M { get { return MainMenuManager.instance; } }
	/// <summary>
	/// The current panel's type name, or null when no full panel is open, which is the state while
	/// the game view is showing; comparing names lets a failed assert print which panel was open.
	/// </summary>
	static string Current { get { return M.currentPanel == null ? null : M.currentPanel.GetType().Name; } }
	/// <summary>
	/// Popups such as in-game options and the clear-save confirmation are tracked apart from
	/// currentPanel, so a popup can be open while Current stays null.
	/// </summary>
	static string Popup { get { return M.currentPopupPanel == null ? null : M.currentPopupPanel.GetType().Name; } }
	/// <summary>
	/// Counts every engine log line that contains the text, so the total grows from the start of
	/// the log; tests take a count before an action and compare with it afterwards.
	/// </summary>
	static int Count(string text) { return Engine.Log.Count(l => l.Contains(text)); }
	static void Back() { Program.Command("key Escape"); }

	/// <summary>
	/// Each command's reply must start with "clicked", so a button that is missing or cannot be
	/// pressed fails at that name, in the order given.
	/// </summary>
	static void Press(params string[] names)
	{
		foreach (string name in names) Assert.StartsWith("clicked", Program.Command("press " + name));
	}

	static string[] Texts(CreditsPanel panel)
	{
		// Labels come back in child order, so index 0 is the heading that the language and credits
		// tests check.
		return panel.textRoot.GetComponentsInChildren<UILabel>().Select(l => l.text).ToArray();
	}

	/// <summary>Plays through the intro, moves (the first move saves), and leaves a save behind.</summary>
	static void StartAndSave()
	{
		StartToGame();
		Wait(2f);
		// Holding toward (2, 2) for one second is the first move, and the first move writes the
		// save that the next line requires.
		Program.Command("hold 2 2 1");
		Assert.True(PlayerPrefs.HasKey(SaveGameManager.savegameName));
	}

	[Fact]
	public void SplashThenMainMenuFadesNamesThenButtonsAndButtonsWaitForIt()
	{
		// Level 0 is loaded directly, so the splash-to-menu timing below is measured from a fresh
		// start of the menu level.
		Application.LoadLevel(0);
		Wait(1f);
		Assert.Equal("LogosSplashPanel", Current);
		Wait(3f);
		MainMenuPanel menu = M.GetPanel<MainMenuPanel>();
		Assert.Equal("MainMenuPanel", Current);
		Assert.Equal(1f, menu.namesPanel.alpha);
		Assert.Equal(0f, menu.buttonsPanel.alpha);
		// These presses come while the buttons are still at alpha 0. Press still gets a "clicked"
		// reply, but the asserts below show they open nothing and start no play.
		Press("OptionsButton", "LinksButton", "PlayButton");
		Wait(1f);
		Assert.Equal("MainMenuPanel", Current);
		Assert.Equal(0, Count("Play StartingSequence"));
		// At 8 s from load the names have faded to 0 and the buttons to 1, and from then on a
		// press takes effect.
		Wait(3f);
		Assert.Equal(0f, menu.namesPanel.alpha);
		Assert.Equal(1f, menu.buttonsPanel.alpha);
		Press("OptionsButton");
		Assert.Equal("OptionsPanel", Current);
	}

	[Fact]
	public void PlayRunsTheIntroOnceThenEscapeAndResumeReturnToTheGame()
	{
		StartToMainMenu();
		MainMenuPanel menu = M.GetPanel<MainMenuPanel>();
		// The label reads "Play" while no game has been started, and becomes "Resume" once one
		// has.
		Assert.Equal("Play", menu.playButtonLabel.text);
		Press("PlayButton");
		Wait(3f);
		UIPanel game = M.GetPanel<GamePanel>().GetComponent<UIPanel>();
		Assert.Null(Current);
		Assert.Equal(1f, game.alpha);
		Assert.Equal("Objective_GatherPotatoes", M.GetPanel<GamePanel>().currentObjective);
		// The intro's play count is kept so that resuming can be shown not to replay it.
		int plays = Count("Play StartingSequence");
		Assert.True(plays > 0);

		// Escape from the game view opens the main menu, not a popup.
		Back();
		Assert.Equal("MainMenuPanel", Current);
		Assert.Equal("Resume", menu.playButtonLabel.text);
		Press("PlayButton");
		Wait(1f);
		Assert.Null(Current);
		Assert.Equal(1f, game.alpha);
		// An unchanged count proves that Resume returned to the running game without playing the
		// intro again.
		Assert.Equal(plays, Count("Play StartingSequence"));
	}

	[Fact]
	public void PlayWithASaveLoadsItAndHidesTheMenu()
	{
		StartAndSave();
		StartToMainMenu();
		Assert.Equal("Resume", M.GetPanel<MainMenuPanel>().playButtonLabel.text);
		// After the restart the objective is still empty; only pressing Play loads the save and
		// restores it.
		Assert.Equal("", M.GetPanel<GamePanel>().currentObjective);
		int plays = Count("Play StartingSequence");
		Press("PlayButton");
		Wait(1f);
		Assert.Null(Current);
		Assert.Equal(1f, M.GetPanel<GamePanel>().GetComponent<UIPanel>().alpha);
		Assert.Equal("Objective_GatherPotatoes", M.GetPanel<GamePanel>().currentObjective);
		Assert.Equal(plays, Count("Play StartingSequence"));
	}

	[Fact]
	public void OptionsSlidersStoreStepsApplyAudioAndShowAgain()
	{
		StartToMainMenu();
		Press("OptionsButton");
		OptionsPanel options = M.GetPanel<OptionsPanel>();
		// From the main menu both buttons are hidden. Clear stays hidden because no save exists
		// yet; the clear-save test shows it once a save is there.
		Assert.False(options.mainMenuButton.activeSelf);
		Assert.False(options.clearButton.activeSelf);
		int clicks = Count("PlaySound UI_Click");
		// 0.55 stores 5 and 0.39 stores 3, so the slider value is stored as whole tenths,
		// truncated. The music volume is not the step over ten: step 5 gives 0.114.
		Program.Command("slide MusicSlider 0.55");
		Assert.Equal(5, PlayerPrefs.GetInt("MusicVolume"));
		Assert.Equal(0.114f, MasterAudio.PlaylistMasterVolume, 4);
		// The music slider plays no click, while the SFX slider plays exactly one, checked below.
		Assert.Equal(clicks, Count("PlaySound UI_Click"));
		Program.Command("slide SFXSlider 0.39");
		Assert.Equal(3, PlayerPrefs.GetInt("SFXVolume"));
		Assert.Equal(0.3f, MasterAudio.MasterVolumeLevel, 4);
		Assert.Equal(clicks + 1, Count("PlaySound UI_Click"));

		Press("CloseButton");
		Assert.Equal("MainMenuPanel", Current);
		Press("OptionsButton");
		// On reopening, the sliders show the stored steps (0.5 and 0.3), not the values that were
		// dragged.
		Assert.Equal(0.5f, options.musicVolumeSlider.value, 4);
		Assert.Equal(0.3f, options.sfxVolumeSlider.value, 4);
		Back();
		Assert.Equal("MainMenuPanel", Current);
	}

	[Fact]
	public void OptionsInTheGameIsAPopupThatClosesOrGoesToTheMainMenu()
	{
		StartToGame();
		OptionsPanel options = M.GetPanel<OptionsPanel>();
		// In the game, options opens as a popup over the game view, so Current stays null and the
		// main-menu button is shown.
		Press("GameOptionsButton");
		Assert.Equal("OptionsPanel", Popup);
		Assert.Null(Current);
		Assert.True(options.mainMenuButton.activeSelf);
		Press("CloseButton");
		Assert.Null(Popup);
		Assert.False(options.gameObject.activeSelf);

		Press("GameOptionsButton");
		// Escape closes the popup and stays in the game. Only MainMenuButton goes to the main
		// menu, and it clears the popup on the way.
		Back();
		Assert.Null(Popup);
		Assert.Null(Current);
		Press("GameOptionsButton", "MainMenuButton");
		Assert.Null(Popup);
		Assert.Equal("MainMenuPanel", Current);
	}

	[Fact]
	public void LanguageButtonsWrapRelabelAndRebuildTheBios()
	{
		StartToMainMenu();
		BiosPanel bios = M.GetPanel<BiosPanel>();
		Press("LinksButton", "BiosButton");
		Assert.Equal("BIOS", Texts(bios)[0]);
		Press("CloseButton", "CloseButton", "OptionsButton");
		// Left from English reaches Italiano and right from English reaches Français, so the two
		// buttons move in opposite directions around the same set and wrap at its ends.
		Press("LanguageLeftButton");
		Assert.Equal("Italiano", Localization.language);
		Press("LanguageRightButton");
		Assert.Equal("English", Localization.language);
		Press("LanguageRightButton");
		Assert.Equal("Français", Localization.language);
		// The game panel's label is relabelled at once, even though that panel is not showing.
		Assert.Equal("Patates", M.GetPanel<GamePanel>().wasteTypeLabel.text);
		Press("CloseButton");
		Assert.Equal("Jouer", M.GetPanel<MainMenuPanel>().playButtonLabel.text);
		Press("LinksButton", "BiosButton");
		// The bios are built again on the next open, so their heading follows the new language.
		Assert.Equal("BIOGRAPHIES", Texts(bios)[0]);
	}

	[Fact]
	public void FirstLaunchTakesTheDeviceLanguageByItsNativeName()
	{
		// The variable is cleared in finally, so a start that throws cannot leave French set for
		// later tests.
		System.Environment.SetEnvironmentVariable("SYSTEM_LANGUAGE", "French");
		try { StartToMainMenu(); }
		finally { System.Environment.SetEnvironmentVariable("SYSTEM_LANGUAGE", null); }
		Assert.Equal("Français", Localization.language);
	}

	[Fact]
	public void ClearSaveAsksFirstThenDeletesTheSaveAndRestarts()
	{
		StartAndSave();
		// Escape from the game opens the main menu. With a save now present, options shows the
		// clear button.
		Back();
		Press("OptionsButton");
		Assert.True(M.GetPanel<OptionsPanel>().clearButton.activeSelf);
		Press("ClearButton");
		Assert.Equal("ConfirmationPanel", Popup);
		// Escape closes only the confirmation; options stays the current panel and the save is
		// untouched.
		Back();
		Assert.Null(Popup);
		Assert.Equal("OptionsPanel", Current);
		Press("ClearButton", "CancelButton");
		Assert.Null(Popup);
		Assert.True(PlayerPrefs.HasKey(SaveGameManager.savegameName));

		// Accept deletes both the save and its version key, then restarts at the splash. After the
		// menu has faded in, the label reads "Play" again.
		Press("ClearButton", "AcceptButton");
		Assert.False(PlayerPrefs.HasKey(SaveGameManager.savegameName));
		Assert.False(PlayerPrefs.HasKey(SaveGameManager.savegameVersionKey));
		Wait(1f);
		Assert.Equal("LogosSplashPanel", Current);
		Wait(8f);
		Assert.Equal("Play", M.GetPanel<MainMenuPanel>().playButtonLabel.text);
	}

	[Fact]
	public void LinksGoToAboutBiosAndTheWebPageOfTheLanguageAndBack()
	{
		StartToMainMenu();
		Press("LinksButton", "AboutButton");
		Assert.Equal("AboutPanelPrivodor", Current);
		Press("NextButton");
		Assert.Equal("AboutPanelChips", Current);
		// Previous is shown on the second page of the About chain.
		Assert.True(M.currentPanel.GetComponent<AboutPanel>().previousButton.activeSelf);
		Press("PreviousButton");
		Assert.Equal("AboutPanelPrivodor", Current);
		// Escape from About or Bios returns to Links, one level up, not to the main menu.
		Back();
		Assert.Equal("LinksPanel", Current);
		Press("BiosButton");
		Assert.Equal("BiosPanel", Current);
		Back();
		Assert.Equal("LinksPanel", Current);

		// Each pass opens the page for the current language, then moves the language one step
		// right before returning to Links, so the four expected hosts follow the language order.
		string[] urls = { "www.studio.example", "fr.studio.example", "fr.studio.example", "www.studio.example" };
		foreach (string url in urls)
		{
			Press("WebpageButton");
			// The page request is the last thing logged, so it is checked right after the press.
			Assert.Contains(url, Engine.Log.Last());
			Press("CloseButton", "OptionsButton", "LanguageRightButton", "CloseButton", "LinksButton");
		}
		Back();
		Assert.Equal("MainMenuPanel", Current);
	}

	[Fact]
	public void BiosBuildOneLabelPerTaggedLineDownwardAndScrollWhenIdle()
	{
		StartToMainMenu();
		Press("LinksButton", "BiosButton");
		BiosPanel bios = M.GetPanel<BiosPanel>();
		// One label per tagged line, heading first, in line order.
		Assert.Equal(new[] { "BIOS", "THE MAYOR", "MAYOR", "He loves potatoes." }, Texts(bios));
		// Each label sits below the one before it, with gaps of 40, 20 and 16.
		Assert.Equal(new[] { 0f, -40f, -60f, -76f }, bios.textRoot.GetComponentsInChildren<UILabel>().Select(l => l.transform.localPosition.y));

		Transform view = bios.GetComponentInChildren<UIScrollView>().transform;
		// The view is still at 0 after 1.5 s and has moved by 2.2 s, so scrolling starts on its
		// own after a stretch of idle time.
		Wait(1.5f);
		Assert.Equal(0f, view.localPosition.y);
		Wait(0.7f);
		float y = view.localPosition.y;
		Assert.InRange(y, 1f, 41f);
		// Holding the mouse stops the scroll. After release it stays where it was for 1.5 s more,
		// then starts again.
		Input.SetMouseButton(0, true);
		Wait(1f);
		Input.SetMouseButton(0, false);
		Wait(1.5f);
		Assert.Equal(y, view.localPosition.y);
		Wait(2f);
		// After two more seconds the scroll has stopped at its end position rather than running
		// on.
		Assert.Equal(92f - 50f, view.localPosition.y, 3);
	}

	[Fact]
	public void EndCreditsRunTheAboutChainToTheCreditsAndCloseRestarts()
	{
		USSequencer end = null;
		// ExtendMain adds a one-second EndSequence whose event at time 0 sends StartCredits.
		// Playing it stands in for reaching the end of the game.
		Levels.ExtendMain = root =>
		{
			end = Levels.Child<USSequencer>("EndSequence", root.transform);
			end.Duration = 1f;
			Levels.Event<USCustomUIControls>(end.transform, 0f).command = USCustomUIControls.CustomUICommands.StartCredits;
		};
		StartToGame();
		end.Play();
		Wait(0.5f);
		Assert.Equal("AboutPanelChips", Current);
		AboutPanel chips = (AboutPanel)M.currentPanel;
		// Entered from the credits, the About chain hides Previous and uses its in-credits
		// background colour.
		Assert.False(chips.previousButton.activeSelf);
		Assert.Equal(chips.inCreditsBGColor, chips.background.color);
		// Seven Next presses walk the rest of the About chain to the credits panel.
		for (int i = 0; i < 7; ++i) Press("NextButton");
		Assert.Equal("CreditsPanel", Current);
		Assert.Equal(new[] { "CREDITS", "VILLAGERS", "EVERYONE IN THE VILLAGE" }, Texts(M.GetPanel<CreditsPanel>()));
		LoadStartingScenes loader = Levels.Loader;
		// Closing the credits reloads the levels: a new loader instance and the splash again.
		Press("CloseButton");
		Wait(1f);
		Assert.NotSame(loader, Levels.Loader);
		Assert.Equal("LogosSplashPanel", Current);
	}

	[Fact]
	public void BackClosesTheShopWithItsSoundThenOpensTheMenuThenQuits()
	{
		Levels.ExtendMain = root =>
		{
			// A trigger sphere at the origin that routes taps to itself and carries a
			// ResearchCenter, so "tap 0 0" opens the ResearchPanel.
			GameObject shop = Levels.Child("Shop", root.transform);
			shop.AddComponent<SphereCollider>().isTrigger = true;
			shop.AddComponent<ColliderTap>().target = shop;
			shop.AddComponent<ResearchCenter>();
		};
		StartToGame();
		Program.Command("tap 0 0");
		Assert.Equal("ResearchPanel", Current);
		// Escape steps back one layer at a time. The first closes the shop and plays its close
		// sound once, the second opens the main menu, and the third, from the main menu, requests
		// quit.
		Back();
		Assert.Null(Current);
		Assert.Equal(1, Count("PlaySound UI_Monster_Close"));
		Back();
		Assert.Equal("MainMenuPanel", Current);
		Assert.False(Engine.QuitRequested);
		Back();
		Assert.True(Engine.QuitRequested);
	}
}
