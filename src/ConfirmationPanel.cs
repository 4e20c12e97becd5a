/*
 * Confirmation popup: accept clears the saved game, and cancel or the back button hides the popup.
 */
using UnityEngine;

public class ConfirmationPanel : BasePanel
{
	public void OnAcceptButton()
	{
		GameManager.Instance.GetComponent<SaveGameManager>().ClearSavegame(SaveGameManager.savegameName, false);
	}
	
	public void OnCancelButton()
	{
		MainMenuManager.instance.HidePopupPanel();
	}
	
	protected override void OnBackButton()
	{
		this.OnCancelButton();
	}
}
