/*
 * Builds small village levels through VillageTest helpers and checks the rules that wait on
 * progression markers. A marker requirement can come from the level, from a sequence event at
 * start, or from a loaded save, and it keeps a villager from following until MarkProgressionDone
 * names it. Each test sets Levels.ExtendMain before Play, so its objects are in the built level.
 * Events then run either at start through AtStart or later through Cue. Destructible spots follow
 * the same rule and are hidden while their marker is pending, even when the requirement changed
 * while the object was inactive.
 */
using UnityEngine;
using JaltaVan;
using Player;
using Xunit;

/// <summary>Progression markers and the rules that wait on them: belief, storage, destructible spots and triggers.</summary>
public class ProgressionMarkerTests : VillageTest
{
	static DestructibleObject Rock(Vector3 position)
	{
		GameObject go = World.Saved("Rock", position);
		go.AddComponent<BoxCollider>().size = new Vector3(3f, 2f, 1f);
		go.AddComponent<ColliderTap>().target = go;
		DestructibleObject rock = go.AddComponent<DestructibleObject>();
		// Three villagers are needed, with spots two units either side and 1.5 in front of the
		// rock.
		rock.villagersCount = 3;
		rock.spotA = Levels.Child("SpotA", go.transform, new Vector3(-2f, 0f, -1.5f)).transform;
		rock.spotB = Levels.Child("SpotB", go.transform, new Vector3(2f, 0f, -1.5f)).transform;
		rock.maxTime = 100f;
		rock.minTime = 50f;
		return rock;
	}

	static bool SpotsShown(DestructibleObject rock)
	{
		// Spots are judged by the active state of the first child named Spot(Clone).
		return rock.transform.Find("Spot(Clone)").gameObject.activeSelf;
	}

	[Fact]
	public void ProgressionRequirementFromStartEventOrLoadHoldsBeliefUntilDone()
	{
		Villager ann = null, bob = null;
		Levels.ExtendMain = root =>
		{
			ann = World.Villager("Ann", new Vector3(3f, 0f, 0f));
			ann.progressionMarkerRequirement = "Gate_Opened";
			bob = World.Villager("Bob", new Vector3(-3f, 0f, 0f));
			bob.alwaysSkeptic = true;
			AtStart<USChangeFollowerRequirements>(e => { e.targetVillager = bob; e.progressionMarkerRequirement = "Bridge_Built"; });
		};
		Play();
		Assert.False(Following(ann) || Following(bob));
		// The save is written directly, without a first move, so the next Play loads Bob's
		// requirement from it.
		Game.saveGameManager.SaveGame(SaveGameManager.savegameName);

		Play(); // the save is loaded into the rebuilt level: Bob's requirement comes from it
		Assert.False(bob.alwaysSkeptic);
		Assert.False(Following(ann) || Following(bob));
		// Both markers must be done before both villagers follow; half a second allows for the
		// check.
		Game.MarkProgressionDone("Bridge_Built");
		Game.MarkProgressionDone("Gate_Opened");
		Wait(0.5f);
		Assert.True(Following(ann) && Following(bob));
	}

	[Fact]
	public void BeliefWaitsForCloseFollowersAndResearch()
	{
		Villager ann = null, needy = null, scholar = null, reader = null;
		Levels.ExtendMain = root =>
		{
			// Needy, at x = 12, needs one follower within 8 units. Ann, starting at x = 1, is too
			// far until the walk to x = 13 brings her in range.
			Game.distanceForFollowersRequirements = 8f;
			Game.research.Add(new Research { name = "Wheel" });
			Game.research.Add(new Research { name = "Basket", researched = true });
			ann = World.Villager("Ann", new Vector3(1f, 0f, 0f));
			needy = World.Villager("Needy", new Vector3(12f, 0f, 0f));
			needy.followersRequirements = 1;
			scholar = World.Villager("Scholar", new Vector3(-12f, 0f, 0f));
			scholar.researchRequirements.Add("Wheel");
			reader = World.Villager("Reader", new Vector3(-12f, 0f, 4f));
			reader.researchRequirements.Add("Basket");
		};
		Play();
		// Reader follows because Basket is already researched, while Scholar waits for Wheel,
		// which never is.
		Assert.True(Following(ann) && Following(reader));
		Assert.False(Following(needy) || Following(scholar));
		Walk(13f, 0f);
		Wait(1f);
		Assert.True(Following(needy));
		Assert.False(Following(scholar));
	}

	[Fact]
	public void SetCurrentStorageEventOpensTheStorage()
	{
		StorageArea storage = null;
		Levels.ExtendMain = root =>
		{
			storage = World.Storage("Storage", new Vector3(8f, 0f, 8f), 20);
			AtStart<USSetCurrentStorage>(e => e.storageArea = storage);
		};
		Play();
		Assert.Same(storage, Game.storageArea);
		// An opened storage shows its count against capacity and enables its collider.
		Assert.Equal("0 / 20", Said(storage));
		Assert.True(storage.collider.enabled);
	}

	[Fact]
	public void MarkerChangedWhileInactiveHidesTheSpotsWhenEnabled()
	{
		DestructibleObject rock = null;
		Levels.ExtendMain = root => rock = Rock(new Vector3(0f, 0f, 8f));
		Play();
		Assert.True(SpotsShown(rock));
		rock.gameObject.SetActive(false);
		// The requirement changes while the rock is inactive. On enable it still hides the spots
		// until the marker is done.
		Cue<USChangeInteractableRequirement>(e => { e.targetInteractionObject = rock; e.requiredProgressionMarker = "Gate_Opened"; });
		rock.gameObject.SetActive(true);
		Wait(0.2f);
		Assert.False(SpotsShown(rock));
		Game.MarkProgressionDone("Gate_Opened");
		Wait(0.2f);
		Assert.True(SpotsShown(rock));
	}

	[Fact]
	public void DestructibleMarkerChangeCancelsEveryVillager()
	{
		DestructibleObject rock = null;
		Villager ann = null, bob = null;
		Levels.ExtendMain = root =>
		{
			rock = Rock(new Vector3(0f, 0f, 8f));
			ann = World.Villager("Ann", new Vector3(2f, 0f, 0f));
			bob = World.Villager("Bob", new Vector3(-2f, 0f, 0f));
		};
		Play();
		Program.Command("tap 0 8");
		// The tap sends both villagers to the rock, and the marker change cancels every one of
		// them back to following.
		Assert.Equal(2, rock.villagers.Count);
		Cue<USChangeInteractableRequirement>(e => { e.targetInteractionObject = rock; e.requiredProgressionMarker = "Gate_Opened"; });
		Assert.Empty(rock.villagers);
		Assert.True(Following(ann) && Following(bob));
	}

	[Fact]
	public void FollowModeTriggerWithoutMarkerFollowsItsVillagerQuietly()
	{
		Villager mayor = null;
		TriggerSequence talk = null;
		Levels.ExtendMain = root =>
		{
			mayor = World.Villager("Mayor", new Vector3(3f, 0f, 0f));
			talk = World.Saved("MayorTalk", Vector3.zero).AddComponent<TriggerSequence>();
			talk.gameObject.AddComponent<SphereCollider>().isTrigger = true;
			talk.villagerToFollow = "Mayor";
			talk.sequenceToPlay = World.Sequence("MayorSpeech");
		};
		Play();
		Walk(-6f, 4f);
		Assert.True(talk.transform.position.x < 1f); // the Mayor followed from x = 3 and it went with him (a frame behind)
		Assert.True((mayor.transform.position - talk.transform.position).magnitude < 0.5f);
		// The sequence plays with no error logged, which shows a follow-mode trigger needs no
		// marker.
		Assert.DoesNotContain(Engine.Log, l => l.StartsWith("[Error]"));
	}
}
