/*
 * Runs the village scenes. Each test builds villagers, piles, storage and sequences in ExtendMain,
 * then Play brings the game in and waits out the starting sequence. The VillageTest helpers drive
 * the innovator with scripted moves and one-event sequences. They read results back through speech
 * bubble keys, the followers list, the carried quantity and the active basket child. Walk and Cue
 * end with fixed waits, so an assert right after them sees pickups, drops and event effects
 * already applied.
 */
using System;
using UnityEngine;
using JaltaVan;
using Player;
using Xunit;

/// <summary>Helpers for the village tests: walking the innovator, cues, speech and the basket.</summary>
public abstract class VillageTest : GameTest
{
	protected static Innovator Me { get { return Levels.Innovator; } }
	protected static GameManager Game { get { return Levels.Game; } }

	/// <summary>Starts to the game and lets the starting sequence (when it plays) run to its end.</summary>
	protected static void Play()
	{
		StartToGame();
		// Bounded at 300 frames, so Play returns even if the sequence is still playing.
		for (int i = 0; i < 300 && Levels.StartingSequence.IsPlaying; ++i) Program.Frames(1);
	}

	/// <summary>Walks the innovator there (a scripted MoveTo) and lets a pickup finish.</summary>
	protected static void Walk(float x, float z)
	{
		Me.MoveTo(new Vector3(x, 0f, z));
		// Steps frames until MoveTo ends, at most 600, then waits 0.7 s so a pickup or drop on
		// arrival completes.
		for (int i = 0; i < 600 && Me.IsDoingMoveTo(); ++i) Program.Frames(1);
		Wait(0.7f);
	}

	/// <summary>Plays a one-event sequence now, as a scene's sequence would.</summary>
	protected static void Cue<T>(Action<T> set) where T : USEventBase
	{
		// Each call makes a fresh sequence named Cue holding one event at time 0; the 0.2 s wait
		// lets that event fire.
		USSequencer sequence = World.Sequence("Cue");
		set(Levels.Event<T>(sequence.transform, 0f));
		sequence.Play();
		Wait(0.2f);
	}

	/// <summary>(In ExtendMain) an event of the starting sequence, fired as the game comes in.</summary>
	protected static void AtStart<T>(Action<T> set) where T : USEventBase
	{
		set(Levels.Event<T>(Levels.StartingSequence.transform, 0.6f));
	}

	/// <summary>(In ExtendMain) the starting sequence opens the storage and allows that carryable.</summary>
	protected static void OpenAtStart(StorageArea storage, CarryableType type)
	{
		// Both events sit at 0.6 s on the starting sequence, so the storage and the carryable are
		// set together as the game comes in.
		AtStart<USSetCurrentStorage>(e => e.storageArea = storage);
		AtStart<USSetAllowedCarryableType>(e => e.carryableType = type);
	}

	/// <summary>The text of the speech bubble shown over that object, or null.</summary>
	protected static string Said(Component owner)
	{
		// Returns the localization key of the first bubble owned by that object, not its shown
		// text, so asserts compare keys.
		foreach (SpeechBubble bubble in UnityEngine.Object.FindObjectsOfType<SpeechBubble>())
			if (bubble.currentOwner == owner.transform) return bubble.localize.key;
		return null;
	}

	protected static bool Following(Villager v)
	{
		// Requires both the following state and membership in the innovator's followers list.
		return v.IsInState(Villager.VillagerState.FollowingInnovator) && Me.followers.Contains(v);
	}

	protected static int Carried()
	{
		// Returns 0 when nothing is carried, otherwise the carried SingleWaste's quantity.
		return Me.carriedObject == null ? 0 : Me.carriedObject.GetComponent<SingleWaste>().quantity;
	}

	/// <summary>The basket's shown state object, or "empty".</summary>
	protected static string Basket()
	{
		// The basket has one child per state, and the first active child names the current state.
		Transform basket = Me.basket.transform;
		for (int i = 0; i < basket.childCount; ++i)
			if (basket.GetChild(i).gameObject.activeSelf) return basket.GetChild(i).name;
		return "empty";
	}
}

public class VillagerTests : VillageTest
{
	[Fact]
	public void BelieversFollowWithFamilyAndTextSkepticsSpeakByTheirGateAndWalkBackWhenPushed()
	{
		Villager bob = null, kid = null, mayor = null, sage = null;
		Levels.ExtendMain = root =>
		{
			// Bob stands where the innovator starts: its trigger is entered on the first frame.
			bob = World.Villager("Bob", new Vector3(0f, 0f, 1f), "Villager_Follow");
			// Sixty seconds keeps Bob's follow text up for the Said check after Play.
			bob.onFollowTextDuration = 60f;
			kid = World.Villager("Kid", new Vector3(1f, 0f, 1f));
			// Kid joins and is activated through Bob, so following Bob brings Kid along.
			bob.familyToActivate.Add(kid);
			mayor = World.Villager("Mayor", new Vector3(10f, 0f, 0f));
			mayor.alwaysSkeptic = true;
			mayor.alwaysSkepticLines.Add("Speech_Mayor_01");
			// Finding the Mayor unhides the Basket research, which is added hidden on the next
			// line.
			mayor.unlockedResearchWhenFound = "Basket";
			Game.research.Add(new Research { name = "Basket", hidden = true });
			sage = World.Villager("Sage", new Vector3(-10f, 0f, 0f));
			sage.progressionMarkerRequirement = "Gate_Opened";
			// The line with an empty requirement is said first; once Intro_Done is marked, the
			// second line is said. Sage needs Gate_Opened to follow, and that marker is never set
			// here.
			sage.progressionLines.Add(new SpeechByProgression { requiredProgressionMarker = "", possibleLines = { "Speech_Mayor_02" } });
			sage.progressionLines.Add(new SpeechByProgression { requiredProgressionMarker = "Intro_Done", possibleLines = { "Speech_Mayor_03" } });
		};
		Play();
		Assert.True(Following(bob) && Following(kid) && kid.gameObject.activeSelf);
		Assert.Equal("Villager_Follow", Said(bob));

		Walk(9f, 0f);
		Assert.Equal("Speech_Mayor_01", Said(mayor));
		Assert.False(Game.GetResearch("Basket").hidden);
		Assert.False(Following(mayor));
		// Walking away clears the Mayor's bubble, while Bob trails within 7 units of the
		// innovator.
		Walk(4f, 0f);
		Assert.Null(Said(mayor));
		Assert.True((bob.transform.position - Me.transform.position).magnitude < 7f); // on the trail behind

		Walk(-9f, 0f);
		Assert.Equal("Speech_Mayor_02", Said(sage));
		// Leaving and coming back makes the sage speak again, this time with the new marker in
		// effect.
		Walk(-4f, 0f);
		Game.MarkProgressionDone("Intro_Done");
		Walk(-9f, 0f);
		Assert.Equal("Speech_Mayor_03", Said(sage));
		Assert.False(Following(sage));

		mayor.transform.position += new Vector3(1.5f, 0f, 0f); // a push (the stand-in has no collision response)
		// Four seconds is enough for the Mayor to return within 0.5 units of (10, 0, 0) and idle
		// as a skeptic.
		Wait(4f);
		Assert.True((mayor.transform.position - new Vector3(10f, 0f, 0f)).magnitude < 0.5f);
		Assert.True(mayor.IsInState(Villager.VillagerState.IdleSkeptic));
	}

	[Fact]
	public void EveryoneUnfollowHidesFamilyAndNewRequirementsBringAVillagerBack()
	{
		Villager ann = null, bob = null, kid = null;
		Levels.ExtendMain = root =>
		{
			ann = World.Villager("Ann", new Vector3(3f, 0f, 0f));
			bob = World.Villager("Bob", new Vector3(-3f, 0f, 0f));
			kid = World.Villager("Kid", new Vector3(-3f, 0f, 2f));
			bob.familyToActivate.Add(kid);
		};
		Play();
		// Ann and Bob, plus Kid through Bob's family, make three followers.
		Assert.Equal(3, Me.followers.Count);

		// Unfollow empties the followers list, hides family members and leaves the villagers
		// skeptic.
		Cue<USEveryoneUnfollow>(e => { });
		Wait(1f);
		Assert.Empty(Me.followers);
		Assert.False(kid.gameObject.activeSelf);
		Assert.True(ann.alwaysSkeptic && bob.IsInState(Villager.VillagerState.IdleSkeptic));

		// Only the named villager gets new requirements and follows again; Bob stays skeptic.
		Cue<USChangeFollowerRequirements>(e => e.villagerName = "Ann");
		Wait(0.5f);
		Assert.True(Following(ann));
		Assert.False(Following(bob));
	}

	[Fact]
	public void TappedPileIsMinedToStorageStuckVillagerFreedAndTappedPeelCarried()
	{
		Villager ann = null, stuck = null;
		WastePile pile = null;
		StorageArea storage = null;
		Levels.ExtendMain = root =>
		{
			storage = World.Storage("Storage", new Vector3(8f, 0f, 8f), 100);
			pile = World.WastePile("Peels", new Vector3(-8f, 0f, 8f), CarryableType.Peels, 45);
			stuck = World.Villager("Stuck", new Vector3(-8f, 0f, 8f));
			// Stuck stands on the pile and is freed only once the pile is cleared.
			stuck.pileCleanupRequirement = pile;
			ann = World.Villager("Ann", new Vector3(2f, 0f, 0f));
			World.SingleWaste("Peel", new Vector3(0f, 0f, -6f), CarryableType.Peels, 5);
			OpenAtStart(storage, CarryableType.Peels);
		};
		Play();
		Assert.True(Following(ann) && !Following(stuck));

		// Tapping the pile sends the follower Ann to mine it. Within 26 s all 45 peels reach
		// storage and Stuck is freed and follows.
		Program.Command("tap -8 8");
		Assert.True(ann.IsInState(Villager.VillagerState.MiningWastePile));
		Wait(26f);
		Assert.Equal(0, pile.wasteCount);
		Assert.Equal(45, storage.wasteCount);
		Assert.True(Following(ann) && Following(stuck));

		// The single peel of 5 brings storage to 45 + 5 = 50, with no error logged and both
		// followers kept.
		Program.Command("tap 0 -6");
		Wait(15f);
		Assert.Equal(50, storage.wasteCount);
		Assert.DoesNotContain(Engine.Log, l => l.StartsWith("[Error]"));
		Assert.Equal(2, Me.followers.Count);
	}

	[Fact]
	public void InnovatorPicksUpWhatFitsShowsItInTheBasketAndDropsPeelsAtStorage()
	{
		SingleWaste potato = null;
		WastePile potatoes = null, peels = null;
		StorageArea storage = null;
		Levels.ExtendMain = root =>
		{
			storage = World.Storage("Storage", new Vector3(8f, 0f, 8f), 100);
			// The 600 potato fits. The pile then adds 400 to reach 1000, leaving 1200 - 400 = 800
			// in it.
			potato = World.SingleWaste("Potato", new Vector3(4f, 0f, 0f), CarryableType.Potato, 600);
			potatoes = World.WastePile("Potatoes", new Vector3(8f, 0f, 0f), CarryableType.Potato, 1200);
			peels = World.WastePile("Peels", new Vector3(0f, 0f, 8f), CarryableType.Peels, 50);
			AtStart<USSetCurrentStorage>(e => e.storageArea = storage);
		};
		Play();
		Walk(4f, 0f);
		Assert.Equal(600, Carried());
		Assert.False(potato.gameObject.activeSelf);
		Assert.Equal("Panier_state002", Basket());
		Walk(8f, 0f);
		Assert.Equal(1000, Carried());
		Assert.Equal("Panier_state003", Basket());
		Assert.Equal(800, potatoes.wasteCount);

		// Switching to peels drops the potatoes. Only 30 of the pile's 50 peels are taken, leaving
		// 20.
		Cue<USSetAllowedCarryableType>(e => e.carryableType = CarryableType.Peels);
		Walk(0f, 8f);
		Assert.Equal(30, Carried());
		Assert.Equal(20, peels.wasteCount);
		Assert.Equal("Panier_Peel", Basket());
		// Arriving at (7, 7), next to the storage at (8, 8), drops all 30 peels and empties the
		// basket.
		Walk(7f, 7f);
		Assert.Null(Me.carriedObject);
		Assert.Equal(30, storage.wasteCount);
		Assert.Equal("empty", Basket());
	}

	[Fact]
	public void StorageOpensWithItsCountFillsToItsMarkerAndSequenceThenSpends()
	{
		WastePile peels = null;
		StorageArea storage = null;
		USSequencer cheer = null;
		Levels.ExtendMain = root =>
		{
			cheer = World.Sequence("Cheer", 5f);
			// The storage has a capacity of 40; filling it marks Obstacle_Cleared and plays Cheer.
			storage = World.Storage("Storage", new Vector3(8f, 0f, 8f), 40, "Obstacle_Cleared", cheer);
			peels = World.WastePile("Peels", new Vector3(0f, 0f, 8f), CarryableType.Peels, 100);
			OpenAtStart(storage, CarryableType.Peels);
		};
		Play();
		// While the storage is open, its bubble shows count / capacity.
		Assert.Equal("0 / 40", Said(storage));
		Assert.True(storage.indicatorVisualsParent.activeSelf && storage.trashPileParent.activeSelf && storage.collider.enabled);

		Walk(0f, 8f);
		Walk(7f, 7f);
		Assert.Equal("30 / 40", Said(storage));
		// The second load of 30 stops the count at the capacity of 40, after which the bubble and
		// indicator are gone.
		Walk(0f, 8f);
		Walk(7f, 7f);
		Assert.Equal(40, storage.wasteCount);
		Assert.True(Game.IsProgressionDone("Obstacle_Cleared") && cheer.IsPlaying);
		Assert.Null(Said(storage));
		Assert.False(storage.indicatorVisualsParent.activeSelf);

		// 100 - 30 - 30 = 40 peels remain, and the full storage leaves them untouched.
		Walk(0f, 8f); // full: the pile can no longer be mined
		Assert.Equal(40, peels.wasteCount);
		// Spending 25 leaves 15 available while the storage still reports full, so available
		// resources are counted apart from the stored count.
		Game.SpendResources(CarryableType.Peels, 25);
		Assert.Equal(15, Game.GetAvailableResourceCount(CarryableType.Peels));
		Assert.True(storage.Isfull());
	}

	[Fact]
	public void GivenPotatoesSetTheTrackedMarkerAndAreLostOnKillAllOrCarryableSwitch()
	{
		SingleWaste potato = null;
		WastePile pile = null;
		USSequencer feast = null;
		Levels.ExtendMain = root =>
		{
			feast = World.Sequence("Feast", 5f);
			// Reaching 500 potatoes given marks Monster_Fed and fires Feast.
			Game.resourceProgressionToTrack.Add(new ResourceGatheringProgressionData
			{
				resourceType = CarryableType.Potato, resourceAmount = 500, progressionMarkerToSet = "Monster_Fed", sequenceToFire = feast,
			});
			potato = World.SingleWaste("Potato", new Vector3(5f, 0f, 5f), CarryableType.Potato, 10);
			pile = World.WastePile("Potatoes", new Vector3(-5f, 0f, 5f), CarryableType.Potato, 100);
		};
		Play();
		// 300 is below 500 and shows the smallest basket state.
		Cue<USGivePotatoes>(e => e.potatoesAmount = 300);
		Assert.Equal(300, Carried());
		Assert.Equal("Panier_state001", Basket());
		Assert.False(Game.IsProgressionDone("Monster_Fed"));
		// A further 1000 crosses 500, so the marker is set and Feast plays.
		Cue<USGivePotatoes>(e => e.potatoesAmount = 1000);
		Assert.Equal("Panier_state003", Basket());
		Assert.True(Game.IsProgressionDone("Monster_Fed") && feast.IsPlaying);

		// Kill-all clears the carried load and deactivates every potato object, both the single
		// one and the pile.
		Cue<USKillAllPotatoes>(e => { });
		Assert.Null(Me.carriedObject);
		Assert.False(potato.gameObject.activeSelf || pile.gameObject.activeSelf);
		Assert.Equal("empty", Basket());

		Cue<USGivePotatoes>(e => e.potatoesAmount = 50);
		// The switch to peels drops the 50 potatoes just given, and none remain available.
		Cue<USSetAllowedCarryableType>(e => e.carryableType = CarryableType.Peels);
		Assert.Null(Me.carriedObject);
		Assert.Equal("empty", Basket());
		Assert.Equal(0, Game.GetAvailableResourceCount(CarryableType.Potato));
	}

	[Fact]
	public void KilledClumpWithersItsTreeAndPotatoes()
	{
		GameObject clump = null, hidden = null;
		PotatoTree tree = null;
		SingleWaste potato = null;
		Levels.ExtendMain = root =>
		{
			clump = World.Saved("Clump", new Vector3(5f, 0f, 0f));
			// The tree has its own save id, and its 2 s transition drives the leaves' blend shape.
			tree = Levels.Child<PotatoTree>("Tree", clump.transform);
			tree.gameObject.AddComponent<SavegameUniqueId>();
			tree.transitionDuration = 2f;
			Levels.Child<SkinnedMeshRenderer>("Leaves", tree.transform);
			Levels.Child<ParticleSystem>("Dust", tree.transform);
			potato = World.SingleWaste("Potato", new Vector3(5f, 0f, 1f), CarryableType.Potato);
			potato.transform.parent = clump.transform;
			hidden = World.SingleWaste("Hidden", new Vector3(5f, 0f, -1f), CarryableType.Potato).gameObject;
			hidden.transform.parent = clump.transform;
			hidden.SetActive(false);
		};
		Play();
		// Right after the cue, the tree is withered with dust playing and the leaves are part way.
		// The inactive potato can no longer be carried, while the active one stays until the
		// transition ends.
		Cue<USKillPotatoClump>(e => e.targetClump = clump);
		SkinnedMeshRenderer leaves = tree.GetComponentInChildren<SkinnedMeshRenderer>();
		Assert.True(tree.withered && tree.GetComponentInChildren<ParticleSystem>().isPlaying);
		Assert.InRange(leaves.GetBlendShapeWeight(0), 1f, 99f);
		Assert.True(potato.gameObject.activeSelf);
		Assert.False(hidden.GetComponent<SingleWaste>().CanBeCarried());
		// After the 2 s transition the leaves are at 100, the potato is gone and wither particles
		// have been spawned.
		Wait(2f);
		Assert.Equal(100f, leaves.GetBlendShapeWeight(0));
		Assert.False(potato.gameObject.activeSelf || potato.CanBeCarried());
		Assert.NotNull(GameObject.Find("WitherParticles(Clone)"));
	}

	[Fact]
	public void WasteScaleShrinksAPileAsItIsTakenAndGrowsTheStorage()
	{
		WastePile pile = null;
		GameObject pileMesh = null, trash = null;
		Levels.ExtendMain = root =>
		{
			StorageArea storage = World.Storage("Storage", new Vector3(8f, 0f, 8f), 60);
			trash = Levels.Child("TrashMesh", storage.transform);
			WasteScale grow = storage.gameObject.AddComponent<WasteScale>();
			grow.storageArea = storage;
			grow.scaleObject = trash;
			pile = World.WastePile("Peels", new Vector3(0f, 0f, 8f), CarryableType.Peels, 40);
			pileMesh = pile.transform.Find("Mesh").gameObject;
			// The pile mesh starts at scale 2. The shrink also drives the pile's trigger radius
			// and obstacle radius.
			pileMesh.transform.localScale = Vector3.one * 2f;
			WasteScale shrink = pile.gameObject.AddComponent<WasteScale>();
			shrink.wastePile = pile;
			shrink.scaleObject = pileMesh;
			shrink.triggerToScale = pile.GetComponent<SphereCollider>();
			shrink.obstacleToScale = pile.gameObject.AddComponent<NavMeshObstacle>();
			OpenAtStart(storage, CarryableType.Peels);
		};
		Play();
		// The storage's trash mesh stays hidden while the storage is empty.
		Assert.False(trash.activeSelf);
		// Of the pile's 40 peels, 30 are taken and 10 remain.
		Walk(0f, 8f);
		Assert.Equal(0.6875f, pileMesh.transform.localScale.x, 3);
		Assert.Equal(0.375f, pile.GetComponent<SphereCollider>().radius, 3);
		Assert.Equal(0.125f, pile.GetComponent<NavMeshObstacle>().radius, 3);
		// With 30 of 60 delivered, the trash mesh appears at a scale of 0.625.
		Walk(7f, 7f);
		Assert.True(trash.activeSelf);
		Assert.Equal(0.625f, trash.transform.localScale.x, 3);

		// The last 10 are taken. At 0 the mesh, the trigger and the obstacle are all disabled.
		Walk(0f, 8f);
		Assert.Equal(0, pile.wasteCount);
		Assert.False(pileMesh.activeSelf || pile.GetComponent<SphereCollider>().enabled || pile.GetComponent<NavMeshObstacle>().enabled);
		// Filled again to the count it had before it emptied, its trigger is back and the innovator, still there, takes them.
		pile.wasteCount = 10;
		// A tenth of a second is enough for the restored trigger to fire and the 10 peels to be
		// taken.
		Wait(0.1f);
		Assert.Equal(0, pile.wasteCount);
	}
}
