/*
 * Debug panel whose button group starts hidden and can be toggled. Its language coroutine waits
 * one frame, flags the credits and bios pages for a rebuild and forces every LoadTextureByLanguage
 * under the menu to reload.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DebugPanel : BasePanel
{
	public GameObject parentObject;
	public UILabel speedButtonLabel;
	public GameObject villagerPrefab;

	private DebugSpeed debugSpeed;
	
	protected override void Start()
	{
		base.Start();
		
		if(parentObject.activeSelf == true)
		{
			parentObject.SetActive(false);
		}
	}

	public void OnToggleGameSpeed()
	{
	}

	private void ToggleDebugButtons()
	{
		parentObject.SetActive(!parentObject.activeSelf);
	}
	
	public void AddWaste_5()
	{
	}
	
	public void OnRevealResearch()
	{
	}
	
	public void OnResearchAll()
	{
	}

	public void OnLanguageSelectionChanged()
	{
	}
	
	IEnumerator DelayedLanguageChanged()
	{
		yield return null;
		MainMenuManager.instance.GetPanel<CreditsPanel>().loadingDone = false;
		MainMenuManager.instance.GetPanel<BiosPanel>().loadingDone = false;

		// Passing true includes inactive objects, so hidden pages get their textures updated as
		// well.
		var reloads = MainMenuManager.instance.GetComponentsInChildren<LoadTextureByLanguage>(true);
		for(int i = 0; i < reloads.Length; ++i)
			reloads[i].ForceUpdate();
	}
	
	public void GimmeVillager()
	{
	}

	public void ChangeCarryingType()
	{
	}
	
	public void ChangeResearchType()
	{
	}
}
