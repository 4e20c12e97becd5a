/*
 * Shows one research entry and buys it on click. Setup must run first: it copies the research's
 * icon, localized name and cost into the widgets, and picks the cost icon from the game's
 * currently allowed carryable. Hidden entries show question marks and a black icon, and researched
 * ones show sold out with no cost icon. OnResearchButton either plays a refusal sound or performs
 * the research and closes the research panel.
 */
using UnityEngine;

public class ResearchItem : MonoBehaviour 
{
	public UILabel nameLabel;
	public UILabel costLabel;
	public UISprite costTypeSprite;
	public UISprite itemIcon;

	Research research;
	public void Setup(Research in_research)
	{
		research = in_research;
		itemIcon.spriteName = research.boughtItemSpriteName;
		costTypeSprite.spriteName = GameManager.Instance.currentAllowedCarryable == CarryableType.Potato ? "icon-potato" : "Price_Pelure";

		if(research.hidden)
		{
			costLabel.gameObject.SetActive(true);
			costTypeSprite.gameObject.SetActive(true);
			nameLabel.text = "???";
			costLabel.text = "???";
			itemIcon.color = Color.black;
		} else
		{
			costLabel.gameObject.SetActive(true);
			costTypeSprite.gameObject.SetActive(!research.researched);
			nameLabel.text = Localization.Get(research.itemNameLocalizationKey).ToUpper();
			itemIcon.color = Color.white;
			costLabel.text = research.researched ? Localization.Get("UI_SoldOut").ToUpper() : research.wasteCost.ToString();
		}
	}

	public void OnHoverSound()
	{
		MasterAudio.PlaySound("UI_Monster_Roll_Over");
	}

	public void OnResearchButton()
	{
		if(research.hidden || research.researched || GameManager.Instance.GetAvailableResourceCount(GameManager.Instance.currentAllowedCarryable) < research.wasteCost)
		{
			MasterAudio.PlaySound("UI_Monster_Not_Available");
		}

		// These are the same three checks as above, inverted, so a click plays one of the two
		// sounds.
		if(!research.hidden && !research.researched && GameManager.Instance.GetAvailableResourceCount(GameManager.Instance.currentAllowedCarryable) >= research.wasteCost)
 		{
			MasterAudio.PlaySound("UI_Monster_Buy");
			GameManager.Instance.DoResearch(research, true);
			MainMenuManager.instance.GetPanel<ResearchPanel>().CloseResearchPanelNoSound();
		}
	}
}
