// Issue 13: the monster's shop, the buy sequence, research unlock and research type.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using JaltaVan;
using Player;
using Xunit;

public class ShopTests : GameTest
{
	static Research R(string name, string key, int cost, bool hidden = false, bool researched = false, Research.ResearchType type = Research.ResearchType.PreCrisis)
	{
		return new Research { name = name, itemNameLocalizationKey = key, wasteCost = cost, hidden = hidden, researched = researched, researchType = type, boughtItemSpriteName = "icon-" + name };
	}

	/// <summary>The research centre (a trigger with a ColliderTap) at (0,0,8), the Monster camera preset and the research list.</summary>
	static void Shop(System.Action<GameObject> more, params Research[] research)
	{
		Levels.ExtendMain = root =>
		{
			GameObject rc = Levels.Child("ResearchCenter", root.transform, new Vector3(0f, 0f, 8f));
			BoxCollider box = rc.AddComponent<BoxCollider>();
			box.isTrigger = true;
			box.size = new Vector3(4f, 2f, 4f);
			rc.AddComponent<ResearchCenter>();
			rc.AddComponent<ColliderTap>().target = rc;
			Levels.MainCamera.GetComponent<FollowCamera>().cameraPresets.Add(new CameraPreset { presetName = "Monster", relativeCameraPos = new Vector3(0f, 10f, -10f) });
			Levels.Game.research = new List<Research>(research);
			if (more != null) more(root);
		};
	}

	static bool Heard(string sound) { return Engine.Log.Contains("[MasterAudio] PlaySound " + sound); }

	static ResearchPanel Panel { get { return MainMenuManager.instance.GetPanel<ResearchPanel>(); } }

	static ResearchItem[] Items { get { return Panel.researchGrid.GetComponentsInChildren<ResearchItem>(true); } }

	/// <summary>Walks the innovator into the research centre's trigger and taps it.</summary>
	static void OpenShop()
	{
		Program.Command("hold 0 8 1.3");
		Wait(0.3f);
		Program.Command("tap 0 8");
	}

	[Fact]
	public void ShopListsTheResearchOfTheCurrentTypeAndClosesByButtonOrEscape()
	{
		Shop(null, R("Running", "Research_Running", 3), R("Secret", "", 5, hidden: true), R("Basket", "Research_Basket", 4, researched: true),
			R("CheatAll", "Research_Running", 0), R("Later", "Research_Basket", 9, type: Research.ResearchType.PostCrisis));
		StartToGame();
		Program.Command("hold 0 8 1.3");
		Wait(0.3f);
		Assert.True(MainMenuManager.instance.speechBubblesParent.GetComponentInChildren<TapIndicator>().gameObject.activeSelf);
		Assert.Equal("Monster", Levels.MainCamera.GetComponent<FollowCamera>().currentPreset.presetName);
		Assert.True(Heard("UI_Monster_Circle_Activate"));

		Program.Command("tap 0 8");
		Assert.Same(Panel, MainMenuManager.instance.currentPanel);
		Assert.True(MainMenuManager.instance.shopOpen);
		Assert.False(MainMenuManager.instance.GetPanel<GamePanel>().optionsButton.activeSelf);
		ResearchItem[] items = Items;
		Assert.Equal(new[] { "RUNNING SHOES", "???", "BIG BASKET" }, items.Select(i => i.nameLabel.text));
		Assert.Equal(new[] { "3", "???", "SOLD OUT" }, items.Select(i => i.costLabel.text));
		Assert.Equal(new[] { true, true, false }, items.Select(i => i.costTypeSprite.gameObject.activeSelf));
		Assert.Equal("icon-potato", items[0].costTypeSprite.spriteName);
		Assert.Equal("icon-Running", items[0].itemIcon.spriteName);
		Assert.Equal(new[] { 1f, 0f, 1f }, items.Select(i => i.itemIcon.color.r));
		Assert.Equal(new[] { 0f, 200f, 400f }, items.Select(i => i.transform.localPosition.x));
		// They appear one after another: the first is growing while the last has not started.
		Wait(0.1f);
		Vector3[] scales = items.Select(i => i.GetComponentInChildren<WidgetAppear>().transform.parent.localScale).ToArray();
		Assert.True(scales[0].x > 0.1f && scales[2].x < 0.1f);
		Wait(1f);
		Assert.All(items, i => Assert.Equal(Vector3.one, i.GetComponentInChildren<WidgetAppear>().transform.parent.localScale));

		Program.Command("press CloseButton");
		Assert.Null(MainMenuManager.instance.currentPanel);
		Assert.False(MainMenuManager.instance.shopOpen);
		Assert.True(MainMenuManager.instance.GetPanel<GamePanel>().optionsButton.activeSelf);
		Assert.True(Heard("UI_Monster_Close"));
		// Reopened, it lists the items once again, and Escape closes it.
		Program.Command("tap 0 8");
		Assert.Equal(3, Items.Length);
		Program.Command("key Escape");
		Assert.Null(MainMenuManager.instance.currentPanel);
	}

	[Fact]
	public void HiddenResearchIsRevealedByTriggerAndSequenceAndTheResearchTypeSwitchesTheList()
	{
		USSequencer sequence = null;
		Shop(root =>
		{
			GameObject trigger = Levels.Child("UnlockTrigger", root.transform, new Vector3(0f, 0f, 4f));
			trigger.AddComponent<BoxCollider>().isTrigger = true;
			trigger.AddComponent<UnlockResearchTrigger>().unlockedResearch = "Running ";
			sequence = Levels.Child<USSequencer>("UnlockSequence", root.transform);
			sequence.gameObject.AddComponent<SavegameUniqueId>().uniqueId = 1301;
			Levels.Event<USUnlockMonsterItem>(sequence.transform, 0.1f).monsterItem = "Basket";
			Levels.Event<USSetResearchType>(sequence.transform, 0.2f).researchType = Research.ResearchType.PostCrisis;
		}, R("Running", "Research_Running", 3, hidden: true), R("Basket", "Research_Basket", 4, hidden: true),
			R("Later", "Research_Basket", 9, hidden: true, type: Research.ResearchType.PostCrisis));
		StartToGame();
		Program.Command("hold 0 8 1.3");
		Assert.False(Levels.Game.GetResearch("Running").hidden);
		Assert.True(Levels.Game.GetResearch("Basket").hidden);
		sequence.Play();
		Wait(0.15f);
		Assert.False(Levels.Game.GetResearch("Basket").hidden);
		Assert.True(Levels.Game.GetResearch("Later").hidden);
		Wait(0.2f);
		Program.Command("tap 0 8");
		Assert.Equal(new[] { "???" }, Items.Select(i => i.nameLabel.text));
	}
}
