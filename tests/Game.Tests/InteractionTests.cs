// Wonders, destructible objects, live bridges, villager count triggers and the marker gate they
// share. Two villagers follow the innovator; objects are tapped through the camera ray and a ColliderTap, as in a scene.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using JaltaVan;
using Player;
using Xunit;

/// <summary>
/// Each test places interactions through Load, taps them by world position, and checks villagers,
/// spot markers, sounds from the engine log and progression state.
/// </summary>
public class InteractionTests : GameTest
{
	/// <summary>
	/// Set again by Load's callback each time the level is built, and both start next to the
	/// innovator.
	/// </summary>
	Villager ana, bob;

	/// <summary>Loads the game with Ana and Bob (followers once the level runs) and the test's objects.</summary>
	void Load(Action<Transform> in_build)
	{
		// The callback runs while the game starts, so ana and bob get fresh villagers before
		// in_build adds the test's objects.
		Levels.ExtendMain = root =>
		{
			ana = World.Villager("Ana", new Vector3(1f, 0f, -2f));
			bob = World.Villager("Bob", new Vector3(-1f, 0f, -2f));
			in_build(root.transform);
		};
		StartToGame();
	}

	/// <summary>An interaction object as a scene holds it: a box collider whose ColliderTap sends taps to it.</summary>
	static T Interaction<T>(Transform in_parent, Vector3 in_pos, int in_count) where T : VillagerInteraction
	{
		GameObject go = Levels.Child(typeof(T).Name, in_parent, in_pos);
		// childCount already includes this new child, so interactions added one after another
		// under the same parent get different ids.
		go.AddComponent<SavegameUniqueId>().uniqueId = 500 + in_parent.childCount;
		go.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 2f);
		// A tap lands on this 2 by 2 by 2 box, and the ColliderTap passes it on to the interaction
		// on the same object.
		go.AddComponent<ColliderTap>().target = go;
		T interaction = go.AddComponent<T>();
		interaction.villagersCount = in_count;
		return interaction;
	}

	static Wonder Wonder(Transform in_parent, Vector3 in_pos, Vector3 in_target)
	{
		// A wonder needs three carriers. Its agent moves it, and its obstacle blocks navigation
		// while it stands still.
		Wonder wonder = Interaction<Wonder>(in_parent, in_pos, 3);
		wonder.gameObject.AddComponent<NavMeshAgent>().speed = 1.5f;
		wonder.gameObject.AddComponent<NavMeshObstacle>().radius = 1f;
		// The Model child is the part raised by carryOffset while the wonder is carried.
		wonder.objectToOffset = Levels.Child("Model", wonder.transform);
		wonder.targetDestination = Levels.Child("WonderTarget", in_parent, in_target).transform;
		return wonder;
	}

	static void Tap(Component in_target)
	{
		Vector3 p = in_target.transform.position;
		// Only x and z are sent, formatted with the invariant culture so that the decimal
		// separator is a dot on any locale.
		Program.Command(string.Format(CultureInfo.InvariantCulture, "tap {0} {1}", p.x, p.z));
	}

	static void WaitFor(Func<bool> in_condition, float in_seconds)
	{
		// Steps one frame at a time until the condition holds or in_seconds of frame time have
		// passed, then fails if it still does not hold.
		for (float t = 0f; !in_condition() && t < in_seconds; t += Levels.FrameTime) Program.Frames(1);
		Assert.True(in_condition());
	}

	/// <summary>
	/// The prefix "[MasterAudio] PlaySound " is 24 characters long, so each entry yields only the
	/// sound name.
	/// </summary>
	static string[] Sounds() { return Engine.Log.Where(l => l.StartsWith("[MasterAudio] PlaySound ")).Select(l => l.Substring(24)).ToArray(); }

	static GameObject[] Spots(VillagerInteraction in_interaction)
	{
		// Every mesh under the interaction, inactive ones included, belongs to a spot marker, so
		// the marker objects are the renderers' parents.
		return in_interaction.GetComponentsInChildren<MeshRenderer>(true).Select(r => r.transform.parent.gameObject).ToArray();
	}

	/// <summary>
	/// Horizontal distance, ignoring height.
	/// </summary>
	static float Flat(Vector3 in_a, Vector3 in_b) { return Vector3.Distance(new Vector3(in_a.x, 0f, in_a.z), new Vector3(in_b.x, 0f, in_b.z)); }

	int Followers { get { return Levels.Innovator.followers.Count; } }

	[Fact]
	public void WonderIsCarriedToItsDestinationPlacedAndUnlocksItsResearch()
	{
		Wonder wonder = null;
		USSequencer placed = null;
		Load(root =>
		{
			// Bob follows only once Met_Mayor is done, which leaves just the innovator and Ana for
			// a wonder that needs three.
			bob.progressionMarkerRequirement = "Met_Mayor";
			wonder = Wonder(root, new Vector3(0f, 0f, 5f), new Vector3(0f, 0f, 14f));
			wonder.unlocksResearch = "Boat";
			Levels.Game.research.Add(new Research { name = "Boat", hidden = true });
			wonder.sequenceToFire = placed = World.Sequence("WonderPlaced", 5f);
		});
		// One follower short: the last spot flashes and nobody goes.
		Tap(wonder);
		Material[] materials = Spots(wonder).Select(s => s.GetComponentInChildren<MeshRenderer>().sharedMaterial).ToArray();
		// The first two spots keep their default material, and only the unfilled third takes
		// missingVillagerMaterial.
		Assert.Equal(new[] { null, null, Levels.Game.missingVillagerMaterial }, materials);
		Assert.Empty(wonder.villagers);

		// With Bob following, a tap sends all three; once lifted, a second tap drops it and frees everyone.
		Levels.Game.MarkProgressionDone("Met_Mayor");
		Wait(0.5f);
		Tap(wonder);
		WaitFor(() => wonder.wonderMoving, 5f);
		Assert.Contains("Pick_Up_Object", Sounds());
		// While it moves, the model is raised by carryOffset and every spot marker is hidden.
		Assert.Equal(wonder.carryOffset, wonder.objectToOffset.transform.localPosition.y);
		Assert.All(Spots(wonder), s => Assert.False(s.activeSelf));
		Wait(1f);
		Tap(wonder);
		Vector3 dropped = wonder.transform.position;
		Assert.Equal(0f, wonder.objectToOffset.transform.localPosition.y);
		Assert.Contains("Drop_Object", Sounds());
		Assert.All(Spots(wonder), s => Assert.True(s.activeSelf));
		Assert.Equal(2, Followers);
		Wait(0.5f);
		// Half a second after the drop it has not moved, and its NavMeshObstacle is back on.
		Assert.Equal(dropped, wonder.transform.position);
		Assert.True(wonder.GetComponent<NavMeshObstacle>().enabled);
		Assert.True(Levels.Innovator.IsPlayerControlled());

		// Again, to the end: the carriers keep their ring spots on the way, and on arrival it is placed.
		Tap(wonder);
		WaitFor(() => wonder.wonderMoving, 5f);
		Wait(3.5f);
		// Followers must be within maximumVillagerSpotDistance of their own spot, while the
		// innovator must stay within 0.1 of its spot.
		Assert.All(new[] { ana, bob }, v => Assert.InRange(Flat(v.transform.position, wonder.GetDestination(v)), 0f, wonder.maximumVillagerSpotDistance));
		Assert.InRange(Flat(Levels.Innovator.transform.position, wonder.GetDestination(Levels.Innovator)), 0f, 0.1f);
		WaitFor(() => wonder.wonderPlaced, 8f);
		Assert.Equal(wonder.targetDestination.position, wonder.transform.position);
		// The placement ends with Drop_Object followed by UI_Objective_Complete as the last two
		// sounds.
		Assert.Equal(new[] { "Drop_Object", "UI_Objective_Complete" }, Sounds().Skip(Sounds().Length - 2));
		// Placing it unhides the Boat research and starts sequenceToFire.
		Assert.False(Levels.Game.GetResearch("Boat").hidden);
		Assert.True(placed.IsPlaying);
		Wait(0.5f);
		Assert.Equal(2, Followers);
		Assert.True(Levels.Innovator.IsPlayerControlled());
		Assert.Equal(0f, wonder.objectToOffset.transform.localPosition.y);
	}

	[Fact]
	public void WonderWithTrashIsEmptiedIntoTheStorage()
	{
		Wonder wonder = null;
		StorageArea storage = null;
		USSequencer open = null;
		Load(root =>
		{
			wonder = Wonder(root, new Vector3(0f, 0f, 5f), new Vector3(0f, 0f, 16f));
			// A trash count of 4 must arrive in the storage as four wastes, after which the wonder
			// is destroyed, and Unity's null comparison then reports it as null.
			wonder.trashCount = 4;
			storage = World.Storage("Storage", new Vector3(0f, 0f, 10f), 10);
			open = World.Sequence("OpenStorage");
			Levels.Event<USSetCurrentStorage>(open.transform, 0f).storageArea = storage;
		});
		// Playing the sequence first makes storage the current storage area.
		open.Play();
		Tap(wonder);
		WaitFor(() => wonder == null, 10f);
		Assert.Equal(4, storage.wasteCount);
		Assert.Equal(2, Followers);
		Assert.True(Levels.Innovator.IsPlayerControlled());
	}

	[Fact]
	public void DestructibleObjectBreaksInStagesFasterWithMoreHands()
	{
		DestructibleObject obstacle = null, stump = null;
		ParticleSystem dust = null;
		Load(root =>
		{
			stump = Interaction<DestructibleObject>(root, new Vector3(6f, 0f, -6f), 1);
			// With both spots on the object itself, the stump's single spot marker sits at its own
			// position.
			stump.spotA = stump.spotB = stump.transform;
			obstacle = Interaction<DestructibleObject>(root, new Vector3(0f, 0f, 6f), 3);
			obstacle.spotA = Levels.Child("SpotA", root, new Vector3(-2f, 0f, 4.5f)).transform;
			obstacle.spotB = Levels.Child("SpotB", root, new Vector3(2f, 0f, 4.5f)).transform;
			for (int i = 0; i < 3; ++i) obstacle.objectsToShowInOrder.Add(Levels.Child("Stage" + i, obstacle.transform));
			dust = Levels.Child<ParticleSystem>("Dust", obstacle.transform);
			obstacle.maxTime = 20f;
			obstacle.minTime = 2f;
			obstacle.progressionMarkerToSetOnDestroyed = "Obstacle_Cleared";
		});
		Assert.Equal(stump.transform.position, Spots(stump)[0].transform.position);
		// A tap sends the innovator and both followers; a second tap cancels everyone.
		Tap(obstacle);
		Wait(0.5f);
		// villagers lists only Ana and Bob, while the innovator also goes to work and leaves
		// player control.
		Assert.Equal(new[] { ana, bob }, obstacle.villagers.OrderBy(v => v.villagerName));
		Assert.False(Levels.Innovator.IsPlayerControlled());
		Tap(obstacle);
		Assert.Empty(obstacle.villagers);
		Assert.Equal(2, Followers);
		Assert.True(Levels.Innovator.IsPlayerControlled());
		Assert.All(Spots(obstacle), s => Assert.True(s.activeSelf));

		// Again: the stages show in order while it breaks, in far less than maxTime with all three at work.
		Tap(obstacle);
		// Records each change in which stage is first active. FindIndex gives -1 when none is
		// active, so the expected 0, 1, 2 also requires a stage to be visible in every checked
		// frame.
		var shown = new System.Collections.Generic.List<int>();
		bool dusty = false;
		WaitFor(() =>
		{
			int stage = obstacle.objectsToShowInOrder.FindIndex(o => o.activeSelf);
			if (shown.Count == 0 || shown[shown.Count - 1] != stage) shown.Add(stage);
			dusty |= dust.isPlaying;
			return obstacle.destroyed;
		}, 5f);
		Assert.Equal(new[] { 0, 1, 2 }, shown);
		Assert.True(dusty);
		// Distinct keeps first occurrences in order: the hits, then the three break sounds in
		// turn.
		Assert.Equal(new[] { "Wood_Hit", "Wood_Break_01", "Wood_Break_02", "Wood_Break_03" }, Sounds().Where(s => s.StartsWith("Wood")).Distinct());
		// The hit sound is stopped once the object breaks.
		Assert.Contains("[MasterAudio] StopAllOfSound Wood_Hit", Engine.Log);
		Assert.False(obstacle.gameObject.activeSelf);
		Assert.True(Levels.Game.IsProgressionDone("Obstacle_Cleared"));
		Wait(0.2f);
		Assert.Equal(2, Followers);
		Assert.True(Levels.Innovator.IsPlayerControlled());
	}

	[Fact]
	public void LiveBridgeIsMadeOfFollowersAndBrokenByATap()
	{
		LiveBridge bridge = null, plank = null;
		Load(root =>
		{
			plank = Interaction<LiveBridge>(root, new Vector3(6f, 0f, 6f), 1);
			plank.spotA = plank.spotB = plank.transform;
			// The bridge needs two villagers, with SpotA at x -5 and SpotB at x -7, and its cancel
			// positions are the banks at x -3 and x -9.
			bridge = Interaction<LiveBridge>(root, new Vector3(-6f, 0f, 0f), 2);
			bridge.spotA = Levels.Child("SpotA", root, new Vector3(-5f, 0f, 0f)).transform;
			bridge.spotB = Levels.Child("SpotB", root, new Vector3(-7f, 0f, 0f)).transform;
			bridge.bridgeClosedObject = Levels.Child("Closed", bridge.transform);
			BoxCollider trigger = Levels.Child<BoxCollider>("BridgeTrigger", bridge.transform);
			trigger.isTrigger = true;
			trigger.size = new Vector3(3f, 1f, 1f);
			bridge.cancelPositions.Add(Levels.Child("NearBank", root, new Vector3(-3f, 0f, 0f)).transform);
			bridge.cancelPositions.Add(Levels.Child("FarBank", root, new Vector3(-9f, 0f, 0f)).transform);
			bridge.researchNeededToUse = "Rope";
			Levels.Game.research.Add(new Research { name = "Rope" });
		});
		Assert.Equal(plank.transform.position, Spots(plank)[0].transform.position);
		Program.Command("hold -3 0 0.4");
		// Without the research a tap does nothing.
		Tap(bridge);
		Wait(0.5f);
		Assert.Empty(bridge.villagers);
		Assert.Equal(2, Followers);

		// Once Rope is researched, the same tap starts the bridge.
		Levels.Game.DoResearch("Rope", false);
		Tap(bridge);
		// bridgeClosedObject goes inactive when the bridge is complete.
		WaitFor(() => !bridge.bridgeClosedObject.activeSelf, 5f);
		Vector3[] spots = Spots(bridge).Select(s => s.transform.position).ToArray();
		Assert.All(bridge.villagers, v =>
		{
			Assert.True(v.placedOnBridge);
			// Each bridge villager lies with its mesh rotated -90 degrees around x on one of the
			// spot positions, and no two share a spot.
			Assert.InRange(Quaternion.Angle(v.meshParent.localRotation, Quaternion.Euler(-90f, 0f, 0f)), 0f, 0.1f);
			Assert.Contains(spots, s => Flat(s, v.transform.position) < 0.01f);
		});
		Assert.NotEqual(bridge.villagers[0].transform.position, bridge.villagers[1].transform.position);
		Assert.All(Spots(bridge), s => Assert.False(s.activeSelf));

		// A tap breaks it: both are dropped at the bank nearest the innovator and follow again.
		Tap(bridge);
		Assert.Empty(bridge.villagers);
		// Both must end within 0.5 of NearBank at x -3, not FarBank at x -9, with their bridge
		// flag cleared and colliders on again.
		Assert.All(new[] { ana, bob }, v => Assert.InRange(Flat(v.transform.position, new Vector3(-3f, 0f, 0f)), 0f, 0.5f));
		Assert.All(new[] { ana, bob }, v => Assert.False(v.placedOnBridge));
		Assert.All(new[] { ana, bob }, v => Assert.True(v.collider.enabled));
		Assert.Equal(2, Followers);
		Wait(0.1f);
		// The closed object and the spot markers are back after 0.1 seconds.
		Assert.True(bridge.bridgeClosedObject.activeSelf);
		Assert.All(Spots(bridge), s => Assert.True(s.activeSelf));
	}

	/// <summary>
	/// With villagersCount set to 2, the gates switch only when both villagers are in place, not
	/// when the first one arrives.
	/// </summary>
	[Fact]
	public void VillagerCountTriggerSwitchesWhenExactlyFull()
	{
		VillagerCountTrigger trigger = null;
		GameObject open = null, closed = null;
		Load(root =>
		{
			trigger = Interaction<VillagerCountTrigger>(root, new Vector3(6f, 0f, 0f), 2);
			open = Levels.Child("GateOpen", trigger.transform);
			open.SetActive(false);
			closed = Levels.Child("GateClosed", trigger.transform);
			trigger.objectsToActivate.Add(open);
			trigger.objectsToDeactivate.Add(closed);
		});
		Tap(trigger);
		// Waits for the first arrival, then checks that the gates have not switched yet.
		WaitFor(() => trigger.VillagersInPlace() >= 1, 4f);
		Assert.Equal(1, trigger.VillagersInPlace());
		Assert.False(open.activeSelf);
		Assert.True(closed.activeSelf);
		WaitFor(() => open.activeSelf, 4f);
		Assert.False(closed.activeSelf);
		Assert.All(trigger.villagers, v => Assert.InRange(Flat(v.transform.position, trigger.GetDestination(v)), 0f, 1f));

		// A tap on the full trigger sends them away.
		Tap(trigger);
		// The tap releases both villagers at once back to following, and the gates revert
		// immediately.
		Assert.Empty(trigger.villagers);
		Assert.Equal(2, Followers);
		Assert.False(open.activeSelf);
		Assert.True(closed.activeSelf);
	}

	/// <summary>
	/// The required marker hides the spots and blocks taps until it is done, and a cutscene event
	/// can replace it with a new marker.
	/// </summary>
	[Fact]
	public void InteractionWaitsForItsMarkerAndAgainWhenACutsceneChangesIt()
	{
		VillagerCountTrigger trigger = null;
		USSequencer change = null;
		Load(root =>
		{
			trigger = Interaction<VillagerCountTrigger>(root, new Vector3(6f, 0f, 0f), 2);
			trigger.requiredProgressionMarker = "Gate_Opened";
			change = World.Sequence("ChangeRequirement", 1f);
			var first = Levels.Event<USChangeInteractableRequirement>(change.transform, 0f);
			first.requiredProgressionMarker = "Bridge_Built";
			first.targetInteractionObject = trigger;
			var second = Levels.Event<USChangeInteractableRequirement>(change.transform, 0.5f);
			second.requiredProgressionMarker = "Monster_Fed";
			second.targetInteractionObject = trigger;
		});
		Func<bool> shown = () => Spots(trigger).All(s => s.activeSelf);
		Assert.Equal(2, Spots(trigger).Length);
		Assert.All(Spots(trigger), s => Assert.False(s.activeSelf));
		Tap(trigger);
		Assert.Empty(trigger.villagers);

		// Counts earlier plays so that only the ones caused here are checked.
		int sounds = Sounds().Count(s => s == "UI_New_Objective");
		Levels.Game.MarkProgressionDone("Gate_Opened");
		Wait(0.1f);
		Assert.True(shown());
		// Meeting the marker shows the spots and plays UI_New_Objective once.
		Assert.Equal(sounds + 1, Sounds().Count(s => s == "UI_New_Objective"));

		// The cutscene asks for Bridge_Built (hidden again), then, while that wait runs, for Monster_Fed.
		change.Play();
		Wait(0.2f);
		Assert.False(shown());
		// By 0.7 seconds both events, at 0 and 0.5, have run, so Monster_Fed is now the
		// requirement and Bridge_Built no longer unlocks the trigger.
		Wait(0.5f);
		Levels.Game.MarkProgressionDone("Bridge_Built");
		Wait(0.1f);
		Assert.False(shown());
		Tap(trigger);
		Assert.Empty(trigger.villagers);
		Levels.Game.MarkProgressionDone("Monster_Fed");
		Wait(0.1f);
		Assert.True(shown());
		Assert.Equal(sounds + 2, Sounds().Count(s => s == "UI_New_Objective"));
		Tap(trigger);
		// Once the spots are shown, a tap sends its count of two villagers.
		Assert.Equal(2, trigger.villagers.Count);
	}
}
