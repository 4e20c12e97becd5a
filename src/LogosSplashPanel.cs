/*
 * Waits one frame, then three more seconds outside the editor, and switches to the main menu
 * panel.
 */
using UnityEngine;
using System.Collections;

public class LogosSplashPanel : BasePanel
{

	// Use this for initialization
	protected override void Start () 
	{
		base.Start();

		StartCoroutine(DelayedClose());
		
	}

	IEnumerator DelayedClose()
	{
		yield return null;

		if (Application.isEditor == false)
		{
			yield return new WaitForSeconds(3f);
		}

		MainMenuManager.instance.ShowPanel<MainMenuPanel>();
	}
	
}
