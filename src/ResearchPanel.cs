using UnityEngine;

/// <summary>
/// Shop listing the research of the current research type, rebuilt each time it opens.
/// </summary>
public class ResearchPanel : BasePanel
{
	public UIGrid researchGrid;

	public GameObject researchItemPrefab;

	public GameObject closeButton;

	public float appearDelayIncrement = 0.1f;

	protected override void OnActivate()
	{
		// Disable autoResize on all
		closeButton.GetComponent<UIWidget>().autoResizeBoxCollider	=	false;
		// Set to 200x200
		closeButton.GetComponent<BoxCollider>().size				=	new Vector3(200f, 200f, 0f);

		base.OnActivate();

		MainMenuManager.instance.shopOpen = true;

		MainMenuManager.instance.GetPanel<GamePanel>().HideStuffForResearch(true);

		// Old items are removed first so reopening does not duplicate entries.
		Solvino.Util.RemoveChildren(researchGrid.transform);

		float delay = 0f;

		foreach (Research research in GameManager.Instance.research)
		{
			//only show research for the section we're on
			//Don't show costs with cheat in name (i.e. we've research all existing research)
			if (research.researchType == GameManager.Instance.currentResearchType && 
				research.name.ToLower().Contains("cheat") == false)
			{
				UnityEngine.GameObject item = NGUITools.AddChild(researchGrid.gameObject, researchItemPrefab);
				item.name = researchItemPrefab.name;

				ResearchItem itemComp = item.GetComponent<ResearchItem>();
				itemComp.Setup(research);

				//setup delay so items animate in one after another
				item.GetComponentInChildren<WidgetAppear>().delay = delay;
				// With 0.1 s increments the items appear at 0, 0.1, 0.2 s and so on.
				delay += appearDelayIncrement;
			}
		}

		// The grid is repositioned after all children are added so it lays them all out.
		researchGrid.Reposition();

		MasterAudio.PlaySound("UI_Monster_Open");
	}
	
	protected override void OnDeactivate()
	{
		base.OnDeactivate();

		// Overlay items hidden on open are restored on close.
		MainMenuManager.instance.shopOpen = false;

		MainMenuManager.instance.GetPanel<GamePanel>().HideStuffForResearch(false);
    }

	public void CloseResearchPanel()
	{
		MasterAudio.PlaySound("UI_Monster_Close");

		MainMenuManager.instance.HidePanel();
	}

	public void CloseResearchPanelNoSound()
	{
		MainMenuManager.instance.HidePanel();
	}

	protected override void OnBackButton()
	{
		CloseResearchPanel();
	}

}
