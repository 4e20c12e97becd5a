// The triggers that play cutscenes and mark progression when the innovator enters (UnlockResearchTrigger is tested with the shop).
using System;
using System.Linq;
using UnityEngine;
using JaltaVan;
using Player;
using Xunit;

public class TriggerTests : GameTest
{
	/// <summary>Builds the test's scene objects in the main level, brings the game in and lets the starting sequence end.</summary>
	static void Start(Action build)
	{
		// The root is ignored: build runs when the main level is extended, before the game comes
		// in.
		Levels.ExtendMain = root => build();
		StartToGame();
		while (Levels.StartingSequence.IsPlaying) Wait(0.1f);
	}

	static T Trigger<T>(string name, Vector3 position, float radius) where T : Component
	{
		GameObject go = Levels.Child(name, Levels.GameplayRoot.transform, position);
		// Ids come from z. The gate at z 4 gets 904 and the intro trigger at z -4 gets 896, so
		// triggers built here need different z values to get distinct ids.
		go.AddComponent<SavegameUniqueId>().uniqueId = 900 + (int)position.z; // the save writes every trigger
		SphereCollider sphere = go.AddComponent<SphereCollider>();
		sphere.isTrigger = true;
		sphere.radius = radius;
		return go.AddComponent<T>();
	}

	/// <summary>Holds the pointer toward a ground point: the innovator walks there.</summary>
	static void Walk(float x, float z, float seconds)
	{
		// The hold command takes a ground x, a ground z and a duration in seconds.
		Program.Command(string.Format("hold {0} {1} {2}", x, z, seconds));
	}

	/// <summary>
	/// Counts exact log lines only, so a sequence whose name merely starts with the given one is
	/// not counted.
	/// </summary>
	static int Plays(string sequence) { return Engine.Log.Count(l => l == "[Log] [Sequencer] Play " + sequence); }

	[Fact]
	public void TriggerSequencePlaysOnEnteringOnceItsMarkerIsDoneUnlessItsIgnoreMarkerIs()
	{
		TriggerSequence gate = null, ignored = null;
		Start(() =>
		{
			gate = Trigger<TriggerSequence>("GateTrigger", new Vector3(0f, 0f, 4f), 1f);
			gate.sequenceToPlay = World.Sequence("GateScene");
			gate.progressionMarkerNeeded = "Met_Mayor ";
			ignored = Trigger<TriggerSequence>("IntroTrigger", new Vector3(0f, 0f, -4f), 1f);
			ignored.sequenceToPlay = World.Sequence("IntroScene");
			ignored.progressionMarkerForIgnore = "Intro_Done";
		});
		// The ignore marker is done before any walk, so the intro trigger never plays in this
		// test.
		Levels.Game.MarkProgressionDone("Intro_Done");
		Walk(0f, 8f, 1f);  // through the gate trigger: its marker is not done
		Walk(0f, -8f, 2f); // back and through the ignored one
		Assert.Equal(0, Plays("GateScene") + Plays("IntroScene"));
		Levels.Game.MarkProgressionDone("Met_Mayor");
		// Three crossings after Met_Mayor is done yield a single play. The trigger sets
		// activatedOnce and disables its collider after firing.
		Walk(0f, 8f, 2f);
		Walk(0f, -8f, 2f);
		Walk(0f, 8f, 2f);
		Assert.Equal(1, Plays("GateScene"));
		Assert.True(gate.activatedOnce);
		Assert.False(gate.collider.enabled);
		Assert.Equal(0, Plays("IntroScene"));
	}

	[Fact]
	public void TriggerSequenceFollowingAVillagerPlaysOnATapInRangeAfterSaving()
	{
		TriggerSequence talk = null;
		Villager mayor = null;
		Start(() =>
		{
			mayor = World.Villager("Mayor", new Vector3(6f, 0f, 6f));
			mayor.alwaysSkeptic = true;
			talk = Trigger<TriggerSequence>("TalkTrigger", new Vector3(0f, 0f, 12f), 2f);
			talk.sequenceToPlay = World.Sequence("MayorScene");
			talk.villagerToFollow = "Mayor";
		});
		// mark is the parent of the trigger's own sprite. hand is the tap indicator owned by this
		// trigger, searched among inactive objects too.
		GameObject mark = talk.GetComponentInChildren<UISprite>().transform.parent.gameObject;
		GameObject hand = MainMenuManager.instance.speechBubblesParent.GetComponentsInChildren<TapIndicator>(true).Single(t => t.currentOwner == talk.transform).gameObject;
		// Told to follow the Mayor, the trigger sits on him at (6, 0, 6) instead of where it was
		// built at z 12.
		Assert.Equal(mayor.transform.position, talk.transform.position);
		Assert.True(mark.activeSelf && !hand.activeSelf);
		// The innovator starts outside the trigger's 2-unit radius, so tapping the Mayor does
		// nothing.
		Program.Command("tap 6 6"); // out of range: nothing
		Assert.Equal(0, Plays("MayorScene"));
		Walk(6f, 6f, 1.2f);
		Assert.True(hand.activeSelf && !mark.activeSelf);
		// The save is read before the tap. It differs afterward, which shows the tap also writes
		// the save.
		string saved = PlayerPrefs.GetString(SaveGameManager.savegameName);
		Program.Command("tap 6 6");
		Assert.Equal(1, Plays("MayorScene"));
		Assert.NotEqual(saved, PlayerPrefs.GetString(SaveGameManager.savegameName));
		Assert.True(!hand.activeSelf && !mark.activeSelf && !talk.collider.enabled);
	}

	[Fact]
	public void TriggerProgressionMarksItsMarkerOnEnteringOnceTheNeededOneIsDone()
	{
		Start(() =>
		{
			TriggerProgression bridge = Trigger<TriggerProgression>("BridgeTrigger", new Vector3(0f, 0f, 4f), 1f);
			bridge.progressionMarkerNeeded = "Gate_Opened";
			bridge.progressionMarkerToSet = "Bridge_Built";
		});
		// Crossing before Gate_Opened sets nothing. Walking back to the origin leaves the sphere,
		// so the next crossing enters it again.
		Walk(0f, 8f, 1f);
		Assert.False(Levels.Game.IsProgressionDone("Bridge_Built"));
		Levels.Game.MarkProgressionDone("Gate_Opened");
		Walk(0f, 0f, 1f);
		Walk(0f, 8f, 1f);
		Assert.True(Levels.Game.IsProgressionDone("Bridge_Built"));
	}

}
