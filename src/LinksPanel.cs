/*
 * Routes its buttons to the about, bios and main menu panels or to MainMenuManager's webpage
 * handler; Start fixes the close button's collider at 200x200, and back acts as close.
 */
using UnityEngine;

public class LinksPanel : BasePanel
{

	// Use this for initialization
	protected override void Start () 
	{
		base.Start();

		// Disable autoResize on all
		closeButton.GetComponent<UIWidget>().autoResizeBoxCollider	=	false;
		// Set to 200x200
		closeButton.GetComponent<BoxCollider>().size				=	new Vector3(200f, 200f, 0f);
	}

	public GameObject closeButton;

	public void OnAboutButton()
	{
		MainMenuManager.instance.ShowPanel<AboutPanelPrivodor>();
	}
	
	public void OnBiosButton()
	{
		MainMenuManager.instance.ShowPanel<BiosPanel>();
	}

	public void OnWebpageButton()
	{
		MainMenuManager.instance.OnWebpageButton();
	}

	public void OnCloseButton()
	{
		MainMenuManager.instance.ShowPanel<MainMenuPanel>();
	}

	protected override void OnBackButton()
	{
		OnCloseButton();
	}

}
