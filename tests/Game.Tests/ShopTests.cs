// The monster's shop, the buy sequence, research unlock and research type.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using JaltaVan;
using Player;
using Xunit;

/// <summary>
/// Each test builds a monster shop into the main level through Shop, walks or taps through it with
/// Program commands, and checks the panel, the log of played sounds and the research state.
/// </summary>
public class ShopTests : GameTest
{
	static Research R(string name, string key, int cost, bool hidden = false, bool researched = false, Research.ResearchType type = Research.ResearchType.PreCrisis)
	{
		// The bought-item sprite is "icon-" plus the name, which the shop test checks on its first
		// item.
		return new Research { name = name, itemNameLocalizationKey = key, wasteCost = cost, hidden = hidden, researched = researched, researchType = type, boughtItemSpriteName = "icon-" + name };
	}

	/// <summary>The monster: a skeptic villager "Monster" at (0,0,16) facing -z, with the mouth, neck, gift and peel
	/// children and its animator controller, and the research centre below it (a tappable trigger over z 6..12).
	/// Also the Monster camera preset and the research list; `more` adds the test's own scene objects.</summary>
	static void Shop(Action<GameObject> more, params Research[] research)
	{
		// Runs when the main level is built. It sets up the monster, then its animator, bones and
		// research centre, then the camera preset and research list, and finally the test's own
		// additions.
		Levels.ExtendMain = root =>
		{
			Villager monster = World.Villager("Monster", new Vector3(0f, 0f, 16f));
			monster.alwaysSkeptic = true;
			monster.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
			Transform model = monster.meshParent;
			// Triggers switch states: OpenMouth leads to MonsterEat, CloseMouth to Idle, and
			// GiveObject to a 1.5 s MonsterGiveObject state. That state returns to Idle and sends
			// OnMonsterDoorOpen at 0.2 and OnFullMonsterExtension at 1.
			var c = new RuntimeAnimatorController { defaultState = "Idle" };
			c.AddState("Idle", 1f);
			c.AddState("MonsterEat", 1f);
			c.AddState("MonsterGiveObject", 1.5f);
			c.AddTransition("Any", "MonsterEat", "OpenMouth");
			c.AddTransition("Any", "Idle", "CloseMouth");
			c.AddTransition("Any", "MonsterGiveObject", "GiveObject");
			c.AddTransition("MonsterGiveObject", "Idle", null);
			c.AddEvent("MonsterGiveObject", 0.2f, "OnMonsterDoorOpen");
			c.AddEvent("MonsterGiveObject", 1f, "OnFullMonsterExtension");
			model.GetComponent<Animator>().runtimeAnimatorController = c;
			// The bones sit 3 units up in the model; a gift being handed over is expected to be
			// parented under Item_Ref.
			foreach (string bone in new[] { "Item_Ref", "MounthTop", "MounthDown", "Bip001 Neck" })
				Levels.Child(bone, model, new Vector3(0f, 3f, 0f));
			Levels.Child<ParticleSystem>("Peels", Levels.Child("Peel_Fall", model).transform);

			GameObject centre = Levels.Child("ResearchCenter", monster.transform);
			centre.transform.position = new Vector3(0f, 0f, 9f);
			BoxCollider box = centre.AddComponent<BoxCollider>();
			box.isTrigger = true;
			// A trigger centred at z 9 with a depth of 6 spans z 6 to 12, so the holds at z 8 and
			// the taps at z 9 fall inside it.
			box.size = new Vector3(4f, 2f, 6f);
			centre.AddComponent<ResearchCenter>();
			monster.gameObject.AddComponent<ColliderTap>().target = centre; // taps on the centre reach the monster's rigidbody
			Levels.MainCamera.GetComponent<FollowCamera>().cameraPresets.Add(new CameraPreset { presetName = "Monster", relativeCameraPos = new Vector3(0f, 10f, -10f) });
			// Replaces the game's research list, so the shop lists items in the order the test
			// passes them.
			Levels.Game.research = new List<Research>(research);
			if (more != null) more(root);
		};
	}

	/// <summary>
	/// Counts matching log lines exactly, so a sound played twice counts as 2.
	/// </summary>
	static int Heard(string sound) { return Engine.Log.Count(l => l == "[MasterAudio] PlaySound " + sound); }

	static ResearchPanel Panel { get { return MainMenuManager.instance.GetPanel<ResearchPanel>(); } }

	/// <summary>
	/// Includes inactive items, so the list does not depend on the appear animation.
	/// </summary>
	static ResearchItem[] Items { get { return Panel.researchGrid.GetComponentsInChildren<ResearchItem>(true); } }

	/// <summary>
	/// Found even when inactive, so activeSelf can be checked either way.
	/// </summary>
	static GameObject TapIndicator { get { return MainMenuManager.instance.speechBubblesParent.GetComponentInChildren<TapIndicator>(true).gameObject; } }

	static int Potatoes { get { return Levels.Game.GetAvailableResourceCount(CarryableType.Potato); } }

	/// <summary>Runs frames until the condition holds (at most 20 s).</summary>
	static void Until(Func<bool> in_condition)
	{
		// Runs at most 600 frames, then checks the condition once more, so a condition that never
		// holds fails the test.
		for (int i = 0; i < 600 && !in_condition(); ++i) Program.Frames(1);
		Assert.True(in_condition());
	}

	[Fact]
	public void ShopListsTheResearchOfTheCurrentTypeAndClosesByButtonOrEscape()
	{
		// Five entries are given, but only three are expected in the list; CheatAll and the
		// PostCrisis item Later are left out.
		Shop(null, R("Running", "Research_Running", 3), R("Secret", "", 5, hidden: true), R("Basket", "Research_Basket", 4, researched: true),
			R("CheatAll", "Research_Running", 0), R("Later", "Research_Basket", 9, type: Research.ResearchType.PostCrisis));
		StartToGame();
		// z 8 lies inside the centre's trigger. Once there, the tap indicator shows, the camera
		// switches to the Monster preset and the activate sound plays once.
		Program.Command("hold 0 8 1.3");
		Wait(0.3f);
		Assert.True(TapIndicator.activeSelf);
		Assert.Equal("Monster", Levels.MainCamera.GetComponent<FollowCamera>().currentPreset.presetName);
		Assert.Equal(1, Heard("UI_Monster_Circle_Activate"));

		Program.Command("tap 0 9");
		Assert.Same(Panel, MainMenuManager.instance.currentPanel);
		Assert.True(MainMenuManager.instance.shopOpen);
		Assert.False(MainMenuManager.instance.GetPanel<GamePanel>().optionsButton.activeSelf);
		ResearchItem[] items = Items;
		// Hidden research shows "???" and researched research shows "SOLD OUT" with its cost icon
		// hidden.
		Assert.Equal(new[] { "RUNNING SHOES", "???", "BIG BASKET" }, items.Select(i => i.nameLabel.text));
		Assert.Equal(new[] { "3", "???", "SOLD OUT" }, items.Select(i => i.costLabel.text));
		Assert.Equal(new[] { true, true, false }, items.Select(i => i.costTypeSprite.gameObject.activeSelf));
		Assert.Equal("icon-potato", items[0].costTypeSprite.spriteName);
		Assert.Equal("icon-Running", items[0].itemIcon.spriteName);
		// The hidden item's icon is darkened (red 0); the others keep red at 1.
		Assert.Equal(new[] { 1f, 0f, 1f }, items.Select(i => i.itemIcon.color.r));
		// Items are laid out 200 units apart along x.
		Assert.Equal(new[] { 0f, 200f, 400f }, items.Select(i => i.transform.localPosition.x));
		// They appear one after another: the first is growing while the last has not started.
		Wait(0.1f);
		// Scale is read from the parent of each WidgetAppear, which is the object that grows.
		Vector3[] scales = items.Select(i => i.GetComponentInChildren<WidgetAppear>().transform.parent.localScale).ToArray();
		Assert.True(scales[0].x > 0.1f && scales[2].x < 0.1f);
		Wait(1f);
		Assert.All(items, i => Assert.Equal(Vector3.one, i.GetComponentInChildren<WidgetAppear>().transform.parent.localScale));

		Program.Command("press CloseButton");
		Assert.Null(MainMenuManager.instance.currentPanel);
		Assert.False(MainMenuManager.instance.shopOpen);
		Assert.True(MainMenuManager.instance.GetPanel<GamePanel>().optionsButton.activeSelf);
		Assert.Equal(1, Heard("UI_Monster_Close"));
		// Reopened, it lists the items once again, and Escape closes it.
		Program.Command("tap 0 9");
		Assert.Equal(3, Items.Length);
		Program.Command("key Escape");
		Assert.Null(MainMenuManager.instance.currentPanel);
	}

	[Fact]
	public void BuyingSpendsThePotatoesInBatchesAndTheMonsterGivesTheResearch()
	{
		GameObject shoes = null;
		USSequencer sequence = null;
		// Costs 5, exactly the five potatoes placed for this test, so buying spends them all.
		Research running = R("Running", "Research_Running", 5);
		Shop(root =>
		{
			World.SingleWaste("Potatoes", new Vector3(0f, 0f, 3f), CarryableType.Potato, 5);
			shoes = Levels.Child("Shoes", root.transform, new Vector3(4f, 0f, 4f));
			Wonder wonder = Levels.Child<Wonder>("ShoesWonder", shoes.transform);
			wonder.villagersCount = 2;
			wonder.objectToOffset = Levels.Child("Model", wonder.transform);
			wonder.gameObject.AddComponent<BoxCollider>();
			wonder.gameObject.AddComponent<NavMeshAgent>();
			wonder.gameObject.AddComponent<NavMeshObstacle>();
			wonder.gameObject.AddComponent<SavegameUniqueId>().uniqueId = 1301;
			sequence = World.Sequence("ShoesSequence", 5f);
			// On purchase: the shoes become active, a gift at scale 2 is spawned, the marker is
			// set and the sequence is fired.
			running.objectsToSetActive.Add(shoes);
			running.boughtItemObject = Levels.Prefab(new GameObject("ShoesGift", typeof(MeshRenderer)));
			running.spawnedItemScale = 2f;
			running.progressionMarker = "Monster_Fed";
			running.sequenceToFire = sequence;
			Levels.Game.GetComponent<BuyItemFromMonster>().largeObjectAppearPuff = Levels.Prefab(new GameObject("AppearPuff", typeof(ParticleSystem)));
		}, R("Basket", "Research_Basket", 1, hidden: true), running, R("Ladder", "Research_Running", 6));
		StartToGame();
		Assert.False(shoes.activeSelf);
		// The following check expects all five potatoes to be available before the shop opens.
		Program.Command("hold 0 8 2.2");
		Wait(0.3f);
		Assert.Equal(5, Potatoes);
		Program.Command("tap 0 9");
		// Hidden, then too dear: refused, the panel stays.
		Items[0].SendMessage("OnClick");
		Items[2].SendMessage("OnClick");
		Assert.Equal(2, Heard("UI_Monster_Not_Available"));
		Assert.Same(Panel, MainMenuManager.instance.currentPanel);
		Assert.StartsWith("clicked ResearchItem 2", Program.Command("press ResearchItem 2"));
		Assert.Equal(1, Heard("UI_Monster_Buy"));
		Assert.True(running.researched);
		// The panel closes one frame after the purchase.
		Program.Frames(1);
		Assert.Null(MainMenuManager.instance.currentPanel);
		Assert.False(Levels.Game.playerMovement.movementAllowed);

		// The innovator walks in front of the monster and throws 2, 2 and 1 potatoes, spending them.
		var left = new List<int>();
		// Records the potatoes left after each throw. Batches of 2, 2 and 1 leave 3, 1 and 0.
		for (int n = 1; n <= 3; ++n)
		{
			Until(() => Heard("Throwing_To_Monster") == n);
			left.Add(Potatoes);
		}
		Assert.Equal(new[] { 3, 1, 0 }, left);
		// z 11 is in front of the monster, which stands at z 16 facing -z.
		Assert.True(Vector3.Distance(new Vector3(0f, 0f, 11f), Levels.Innovator.transform.position) < 0.5f);
		// The monster gives the gift: it grows at the monster's Item_Ref, then over the buyer, and goes.
		Func<GameObject> gift = () => GameObject.Find("ShoesGift(Clone)");
		Until(() => gift() != null && gift().transform.parent != null && gift().transform.parent.name == "Item_Ref" && gift().transform.lossyScale.x > 1.99f);
		// After leaving Item_Ref, the gift hangs unparented at height 4 over the buyer at full
		// scale.
		Until(() => gift() != null && gift().transform.parent == null && Mathf.Abs(gift().transform.position.y - 4f) < 0.01f && gift().transform.lossyScale.x > 1.99f);
		Until(() => gift() == null);

		Until(() => Levels.Game.playerMovement.movementAllowed);
		Assert.True(shoes.activeSelf);
		Assert.NotNull(GameObject.Find("AppearPuff(Clone)"));
		Assert.Equal(1, Heard("Object_Pop"));
		Assert.True(Levels.Game.IsProgressionDone("Monster_Fed"));
		Assert.True(sequence.IsPlaying);
		Program.Frames(1);
		Assert.True(TapIndicator.activeSelf);
		// Sold out now: refused.
		Program.Command("tap 0 9");
		// Index 1 is the Running item, now researched, so clicking it is refused like the hidden
		// one.
		Items[1].SendMessage("OnClick");
		Assert.Equal(3, Heard("UI_Monster_Not_Available"));
	}

	[Fact]
	public void BuyEventHoldsTheTimelineWhileAVillagerBuysTheGift()
	{
		USSequencer sequence = null;
		Villager helper = null;
		Shop(root =>
		{
			helper = World.Villager("Helper", new Vector3(4f, 0f, 8f));
			helper.alwaysSkeptic = true;
			sequence = World.Sequence("FeedSequence", 2f);
			// The buy fires at 0.5 s and the progression marker at 1 s.
			USBuyItemFromMonster buy = Levels.Event<USBuyItemFromMonster>(sequence.transform, 0.5f);
			buy.villagerName = "Helper";
			buy.objectToBuyPrefab = Levels.Prefab(new GameObject("Cake", typeof(MeshRenderer)));
			Levels.Event<USMarkProgressionDone>(sequence.transform, 1f).progressionMarker = "Monster_Fed";
		});
		StartToGame();
		sequence.Play();
		Wait(1f);
		Assert.False(sequence.IsPlaying);
		// The timeline is held at the buy event's fire time while the helper buys.
		Assert.Equal(0.5f, sequence.RunningTime);
		Until(() => Heard("Throwing_To_Monster") == 1);
		Assert.True(Vector3.Distance(new Vector3(0f, 0f, 11f), helper.transform.position) < 0.5f);
		Until(() => GameObject.Find("Cake(Clone)") != null);
		Until(() => sequence.IsPlaying);
		// Five throws are expected over the whole buy.
		Assert.Equal(5, Heard("Throwing_To_Monster"));
		Assert.Null(GameObject.Find("Cake(Clone)"));
		Assert.True(Levels.Game.playerMovement.movementAllowed);
		// The timeline resumed at 0.5 s, so the marker at 1 s needs another 0.5 s; the 0.6 s wait
		// covers it.
		Assert.False(Levels.Game.IsProgressionDone("Monster_Fed"));
		Wait(0.6f);
		Assert.True(Levels.Game.IsProgressionDone("Monster_Fed"));
	}

	[Fact]
	public void HiddenResearchIsRevealedByTriggerVillagerAndSequenceAndTheResearchTypeSwitchesTheList()
	{
		USSequencer sequence = null;
		Shop(root =>
		{
			// At z 4, on the way to the hold point at z 8.
			GameObject trigger = Levels.Child("UnlockTrigger", root.transform, new Vector3(0f, 0f, 4f));
			trigger.AddComponent<BoxCollider>().isTrigger = true;
			trigger.AddComponent<UnlockResearchTrigger>().unlockedResearch = "Running ";
			Villager peddler = World.Villager("Peddler", new Vector3(1f, 0f, 6f));
			// The peddler needs Ladder and unlocks Ladder when found; the test expects Ladder to
			// be revealed after the hold.
			peddler.researchRequirements.Add("Ladder");
			peddler.unlockedResearchWhenFound = "Ladder";
			sequence = World.Sequence("UnlockSequence");
			// Basket is revealed at 0.1 s. At 0.2 s the research type switches to PostCrisis and
			// the allowed carryable switches to peels.
			Levels.Event<USUnlockMonsterItem>(sequence.transform, 0.1f).monsterItem = "Basket";
			Levels.Event<USSetResearchType>(sequence.transform, 0.2f).researchType = Research.ResearchType.PostCrisis;
			Levels.Event<USSetAllowedCarryableType>(sequence.transform, 0.2f).carryableType = CarryableType.Peels;
		}, R("Running", "Research_Running", 3, hidden: true), R("Basket", "Research_Basket", 4, hidden: true), R("Ladder", "", 4, hidden: true),
			R("Later", "Research_Basket", 9, hidden: true, type: Research.ResearchType.PostCrisis));
		StartToGame();
		Program.Command("hold 0 8 1.3");
		Assert.False(Levels.Game.GetResearch("Running").hidden);
		Assert.False(Levels.Game.GetResearch("Ladder").hidden);
		Assert.True(Levels.Game.GetResearch("Basket").hidden);
		sequence.Play();
		Wait(0.15f);
		Assert.False(Levels.Game.GetResearch("Basket").hidden);
		// Switching the research type does not reveal the hidden PostCrisis item.
		Assert.True(Levels.Game.GetResearch("Later").hidden);
		Wait(0.2f);
		Program.Command("tap 0 9");
		// Only the PostCrisis item is listed now, shown as "???" because it is still hidden.
		Assert.Equal(new[] { "???" }, Items.Select(i => i.nameLabel.text));
		// The cost icon follows the allowed carryable, now peels.
		Assert.Equal("Price_Pelure", Items[0].costTypeSprite.spriteName);
	}
}
