/*
 * Main menu whose activation plays, once per panel instance and never in the editor, a sequence
 * that fades a names panel in and out before fading the buttons in; buttons ignore taps until
 * fadeInDone is set. Play waits for the main scene, then loads the savegame, resumes, or on a
 * fresh first start fades the buttons out and plays the tagged starting sequence. The Play label
 * reads Resume whenever a savegame exists or the game was already entered.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Show a main menu panel that can be used to start the game or open other menus
/// </summary>
public class MainMenuPanel : BasePanel
{
	public UILabel	playButtonLabel;

	public GameObject optionsButton;
	public GameObject linksButton;

	public UITexture background;

	public UIPanel namesPanel;
	public UIPanel buttonsPanel;

	public float buttonsFadeOutTime = 0.5f;
	public float namesFadeInTime = 0.5f;
	public float namesFadeOutTime = 0.5f;
	public float buttonsFadeInTime = 0.5f;
	public float namesPauseTime = 3.0f;

	/// <summary>
	/// Both persist across activations of this instance: fadeInDone skips the intro on return
	/// visits, and enteredGame makes later presses resume instead of restarting.
	/// </summary>
	bool fadeInDone = false;
	bool enteredGame = false;

	// Use this for initialization
	protected override void OnActivate()
	{
		base.OnActivate();
		// Disable autoResize on all
		optionsButton.GetComponent<UIWidget>().autoResizeBoxCollider	=	false;
		// Set to 200x200
		optionsButton.GetComponent<BoxCollider>().size					=	new Vector3(200f, 200f, 0f);

		// Disable autoResize on all
		linksButton.GetComponent<UIWidget>().autoResizeBoxCollider	=	false;
		// Set to 200x200
		linksButton.GetComponent<BoxCollider>().size				=	new Vector3(200f, 200f, 0f);

		MainMenuManager.instance.inCredits = false;
		MainMenuManager.instance.inMenus = true;

		if (SaveGameManager.HasValidSavegame(SaveGameManager.savegameName) == true ||
			enteredGame == true)
		{
			playButtonLabel.text = Localization.Get("UI_Resume");
		}
		else
		{
			playButtonLabel.text = Localization.Get("UI_Play");
		}


		buttonsPanel.alpha = 1.0f;

		// Colliders are switched back on because FireStartingSequence disables them for the
		// buttons' fade-out.
		Collider[] colliders = GetComponentsInChildren<Collider>();
		foreach (Collider col in colliders)
		{
			col.enabled = true;
		}

		if (Application.isEditor == true || fadeInDone == true)
		{
			buttonsPanel.alpha = 1.0f;
			namesPanel.alpha = 0.0f;

			fadeInDone = true;
		}
		else
		{
			DoNamesFadeIn();
		}

	}

	void DoNamesFadeIn ()
	{
		namesPanel.alpha = 0.0f; 
		buttonsPanel.alpha = 0.0f; 
		StartCoroutine(FadeInNames());
	}

	IEnumerator FadeInNames()
	{
		while (namesPanel.alpha < 1.0f)
		{
			// Alpha rises by frame time over the fade time, so with namesFadeInTime 0.5 a 0.02 s
			// frame adds 0.04 and the fade takes about 0.5 s; Clamp01 stops it exactly at 1 so the
			// loop ends.
			namesPanel.alpha = Mathf.Clamp01(namesPanel.alpha +  (Time.deltaTime / namesFadeInTime) );
			yield return null;
		}

		yield return new WaitForSeconds(namesPauseTime);

		// Names stay up past the pause until the main scene is loaded, so the buttons only fade in
		// once Play can act.
		while (MainMenuManager.instance.mainSceneLoaded == false)
		{
			yield return null;
		}
		
		while (namesPanel.alpha > 0.0f)
		{
			namesPanel.alpha = Mathf.Clamp01(namesPanel.alpha -  (Time.deltaTime / namesFadeOutTime) );
			yield return null;
		}
		
		while (buttonsPanel.alpha < 1.0f)
		{
			buttonsPanel.alpha = Mathf.Clamp01(buttonsPanel.alpha +  (Time.deltaTime / buttonsFadeInTime) );
			yield return null;
		}

		fadeInDone = true;
	}

	public void OnOptionsButton()
	{
		if (fadeInDone == false)
		{
			return;
		}
		else
		{
			GameManager.Instance.OnFirstAction();

			MainMenuManager.instance.ShowPanel<OptionsPanel>();
		}
	}

	public void OnLinksButton()
	{
		if (fadeInDone == false)
		{
			return;
		}
		else
		{
			GameManager.Instance.OnFirstAction();

			MainMenuManager.instance.ShowPanel<LinksPanel>();
		}
	}

	public void OnPlayButton()
	{
		if (fadeInDone == false || MainMenuManager.instance.mainSceneLoaded == false)
		{
			return;
		}
		else
		{
			GameManager.Instance.OnFirstAction();
			MainMenuManager.instance.inMenus = false;
		}

		StartCoroutine(WaitForLevelLoaded());
	}
	
	IEnumerator WaitForLevelLoaded()
	{
		while (MainMenuManager.instance.mainSceneLoaded == false)
		{
			yield return null;
		}

		// A savegame is loaded only on the first entry; the editor or a later entry resumes the
		// running game, and a fresh first entry runs the starting sequence. The nav agent
		// reactivation follows every branch.
		if (SaveGameManager.HasValidSavegame(SaveGameManager.savegameName) == true && enteredGame == false)
		{
			GameManager.Instance.GetComponent<SaveGameManager>().LoadGame(SaveGameManager.savegameName);

			MainMenuManager.instance.GetPanel<GamePanel>().FadePanel(true, 0.5f);

			MainMenuManager.instance.HidePanel();

			enteredGame = true;
		}
		else if (Application.isEditor == true || enteredGame == true)
		{
			enteredGame = true;

			MainMenuManager.instance.GetPanel<GamePanel>().FadePanel(true, 0.5f);

			MainMenuManager.instance.HidePanel();
		}
		else
		{
			FireStartingSequence();
		}

		GameManager.Instance.innovator.ForceNavAgentReactivation();
	}

	void FireStartingSequence()
	{
		enteredGame = true;
		MainMenuManager.instance.GetPanel<GamePanel>().FadePanel(false, 0.01f);

		// Colliders are off while the buttons fade so no second tap lands mid-transition;
		// FadeOutButtonsPanel turns them back on.
		Collider[] colliders = GetComponentsInChildren<Collider>();
		foreach (Collider col in colliders)
		{
			col.enabled = false;
		}

		StartCoroutine(FadeOutButtonsPanel());
	}

	IEnumerator FadeOutButtonsPanel()
	{
		while (buttonsPanel.alpha > 0.0f)
		{
			buttonsPanel.alpha = Mathf.Clamp01(buttonsPanel.alpha -  (Time.deltaTime / buttonsFadeOutTime) );
			yield return null;
		}
		
		Collider[] colliders = GetComponentsInChildren<Collider>();
		foreach (Collider col in colliders)
		{
			col.enabled = true;
		}

		while (MainMenuManager.instance.mainSceneLoaded == false)
		{
			yield return null;
		}
		
		JaltaVan.USSequencer sequence = GameObject.FindGameObjectWithTag("StartingSequence").GetComponent<JaltaVan.USSequencer>();
		sequence.Play();
	}

	protected override void OnBackButton()
	{
		Application.Quit();
	}

}
