/*
 * Base for the chained info pages of the main menu. Each activation fixes the button hit areas,
 * refreshes textures that depend on the language, tints the background and picks which arrows to
 * show according to MainMenuManager.inCredits, then rewinds the scroll view. The previous and next
 * handlers find their target by type through MainMenuManager. Closing reloads scene 0 in credits
 * mode and otherwise returns to the links panel.
 */
using UnityEngine;


public class AboutPanel : BasePanel
{
	public BasePanel previousPanel;
	public BasePanel nextPanel;
	
	public GameObject previousButton;
	public GameObject nextButton;
	public GameObject closeButton;

	public UISprite background;
	public Color inCreditsBGColor = new Color(27 / 255f, 30 / 255f, 27 / 255f);
	public Color inMenuBGColor = new Color(8 / 255f, 40 / 255f, 71 / 255f);

	private UIScrollView scrollView;

	protected override void OnActivate()
	{
		base.OnActivate();

		if(previousButton != null)
		{
			// Turning off auto-resize keeps the widget from overwriting the fixed 200 by 200
			// collider set on the next line.
			previousButton.GetComponent<UIWidget>().autoResizeBoxCollider = false;
			previousButton.GetComponent<BoxCollider>().size = new Vector3(200, 200, 0);
		}
		if(nextButton != null)
		{
			nextButton.GetComponent<UIWidget>().autoResizeBoxCollider = false;
			nextButton.GetComponent<BoxCollider>().size = new Vector3(200, 200, 0);
		}
		if(closeButton != null)
		{
			closeButton.GetComponent<UIWidget>().autoResizeBoxCollider = false;
			closeButton.GetComponent<BoxCollider>().size = new Vector3(200, 200, 0);
		}
		var updaters = GetComponentsInChildren<LoadTextureByLanguage>();
		for(int i = 0; i < updaters.Length; ++i)
			updaters[i].ForceUpdate();

		if(MainMenuManager.instance.inCredits)
			background.color = inCreditsBGColor;
		else
			background.color = inMenuBGColor;
		
		// Only a Privodor page as predecessor hides its back arrow in credits mode, and only a
		// Credits page as successor shows its forward arrow there; other pairings leave the
		// buttons as they were.
		if(previousPanel != null && previousPanel.GetType() == typeof(AboutPanelPrivodor))
			previousButton.SetActive(!MainMenuManager.instance.inCredits);
		if(nextPanel != null && nextPanel.GetType() == typeof(CreditsPanel))
			nextButton.SetActive(MainMenuManager.instance.inCredits);


		if(scrollView == null)
			scrollView = GetComponentInChildren<UIScrollView>();
		if(scrollView != null)
			scrollView.ResetPosition();
	}
	
	public void OnCloseButton()
	{
		if(MainMenuManager.instance.inCredits)
		{
			MainMenuManager.instance.mainSceneLoaded = false;
			UIDynamicLoadTexture.allowLoadDynamicTextures = false;
			Application.LoadLevel(0);
		}
		else
		{
			MainMenuManager.instance.ShowPanel<LinksPanel>();
		}
	}
	
	public void OnNextPanel()
	{
		// close current and open next
		if(nextPanel != null)
		{
			// The target is looked up by type, so the instance registered in MainMenuManager is
			// the one shown, whichever object the field points to.
			MainMenuManager.instance.ShowPanel(MainMenuManager.instance.GetPanel(nextPanel.GetType()));
		}
	}
	
	public void OnPreviousPanel()
	{
		if(previousPanel != null)
		{
			MainMenuManager.instance.ShowPanel(MainMenuManager.instance.GetPanel(previousPanel.GetType()));
		}
	}
	
	protected override void OnBackButton()
	{
		OnCloseButton();
	}
}
