// Save and load: the whole world as one PlayerPrefs blob, written on the first move and read back by play.
using UnityEngine;
using JaltaVan;
using Player;
using Xunit;
using static Player.Levels;

public class SaveTests : GameTest
{
	// The objects of the last "main" build (one of each saved kind).
	DestructibleObject obstacle; Wonder wonder, reward; GameObject switched, potato; WastePile pile; Villager villager; Monster monster;
	TriggerSequence trigger; USSequencer loop; StorageArea storage; PotatoTree tree; Gate gate;

	/// <summary>
	/// The unique id is how the save finds this object again in a rebuilt level, so each id must
	/// differ and stay the same across builds.
	/// </summary>
	static T Saved<T>(string name, Transform root, int id, Vector3 pos) where T : Component
	{
		T c = Child<T>(name, root, pos);
		c.gameObject.AddComponent<SavegameUniqueId>().uniqueId = id;
		return c;
	}

	static Animator Anim(GameObject go, string idle, params string[] stateTriggers)
	{
		RuntimeAnimatorController c = CharacterController();
		c.AddState(idle, 1f);
		c.defaultState = idle;
		for (int i = 0; i < stateTriggers.Length; i += 2)
		{
			c.AddState(stateTriggers[i], 100f);
			c.AddTransition("Any", stateTriggers[i], stateTriggers[i + 1]);
		}
		Animator a = Child<Animator>("Model", go.transform);
		a.runtimeAnimatorController = c;
		return a;
	}

	void Build(GameObject rootGo)
	{
		Transform root = rootGo.transform;
		Game.research.Add(new Research { name = "Basket", hidden = true });
		// The first move switches to Close, and the save must bring that preset back.
		Levels.Innovator.cameraPresetOnFirstMove = "Close";
		MainCamera.GetComponent<FollowCamera>().cameraPresets.Add(new CameraPreset { presetName = "Close", followPlayer = true, orthoCameraDistance = 4f, relativeCameraPos = new Vector3(0f, 8f, -6f) });

		obstacle = Saved<DestructibleObject>("Obstacle", root, 2, new Vector3(-10f, 0f, 0f));
		obstacle.requiredProgressionMarker = "";
		// Destroying the obstacle sets Obstacle_Cleared; after loading, the marker is checked
		// along with the destroyed state.
		obstacle.progressionMarkerToSetOnDestroyed = "Obstacle_Cleared";
		obstacle.spotA = obstacle.spotB = obstacle.transform;

		wonder = Saved<Wonder>("Wonder", root, 3, new Vector3(-10f, 0f, 10f));
		wonder.requiredProgressionMarker = "";
		wonder.objectToOffset = Child("Mesh", wonder.transform);
		wonder.targetDestination = Child("Target", root, new Vector3(-20f, 0f, 10f)).transform;
		wonder.gameObject.AddComponent<BoxCollider>();
		// The agent is disabled, so moving the wonder by setting its transform below is not fought
		// by navigation.
		wonder.gameObject.AddComponent<NavMeshAgent>().enabled = false;
		wonder.gameObject.AddComponent<NavMeshObstacle>();

		// A research's wonder, inactive when the save loads, placed, its model resting 0.5 up.
		reward = Saved<Wonder>("Reward", root, 15, new Vector3(-20f, 0f, -10f));
		reward.objectToOffset = Child("Mesh", reward.transform, new Vector3(0f, 0.5f, 0f));
		reward.targetDestination = reward.transform;
		reward.gameObject.AddComponent<BoxCollider>();
		// Researching Basket activates the reward, which is why it is inactive until the research
		// is done.
		Game.research[0].objectsToSetActive.Add(reward.gameObject);

		switched = Saved<BoxCollider>("Bridge", root, 4, new Vector3(0f, 0f, -10f)).gameObject;
		// objectsActivation records the Bridge's active state, and turning it off is then saved.
		Game.GetComponent<SaveGameManager>().objectsActivation.Add(switched);

		potato = Saved<SingleWaste>("Potato", root, 5, new Vector3(10f, 0f, -10f)).gameObject;
		potato.AddComponent<SphereCollider>().isTrigger = true;
		Child<MeshRenderer>("Mesh", potato.transform);

		pile = Saved<WastePile>("Pile", root, 6, new Vector3(10f, 0f, 10f));

		storage = Saved<StorageArea>("Storage", root, 7, new Vector3(-10f, 0f, -10f));
		storage.gameObject.AddComponent<BoxCollider>().isTrigger = true;
		storage.indicatorVisualsParent = Child("Indicator", storage.transform);
		storage.trashPileParent = Child("Trash", storage.transform);

		villager = World.Villager("Mayor", new Vector3(0f, 0f, 12f));
		villager.GetComponent<SavegameUniqueId>().uniqueId = 8; // the same id in every build
		villager.alwaysSkeptic = true;
		monster = Saved<Monster>("Monster", root, 9, new Vector3(0f, 0f, 20f));
		monster.villagerName = "Monster";
		monster.progressionMarkerRequirement = "";
		monster.alwaysSkeptic = true;
		monster.gameObject.AddComponent<NavMeshAgent>();
		monster.gameObject.AddComponent<Rigidbody>().isKinematic = true;
		Anim(monster.gameObject, "MonsterIdle", "MonsterFall", "FallDown");
		// With autoTransition off, the blend percentage set later stays at 40 for the save to
		// record.
		Child<BlendShapeCycler>("Fat", monster.transform).autoTransition = false;
		Child<SkinnedMeshRenderer>("Body", monster.transform.Find("Fat"));

		tree = Saved<PotatoTree>("Tree", root, 10, new Vector3(20f, 0f, 0f));
		Child<SkinnedMeshRenderer>("Mesh", tree.transform);
		Child<ParticleSystem>("Death", tree.transform);

		gate = Saved<Gate>("Gate", root, 11, new Vector3(20f, 0f, 20f));
		Anim(gate.gameObject, "Shut", "Take 001", "Open", "Closed", "Close");

		loop = Saved<USSequencer>("Waves", root, 12, Vector3.zero);
		// A looping sequence that is playing at save time must still be playing after load.
		loop.IsLopping = true;
		loop.Duration = 1f;

		// Walking into the trigger plays the story: storage, objective, music, a stopped bus, a new believer.
		USSequencer story = Saved<USSequencer>("Story", root, 13, Vector3.zero);
		// The story's events run from 0 to 0.4 s, so the one-second wait after teleporting onto
		// the trigger lets all of them run.
		Event<USSetCurrentStorage>(story.transform, 0f).storageArea = storage;
		Event<USSetCurrentObjective>(story.transform, 0.1f).objectiveTextKey = "Objective_FeedMonster";
		USMasterAudioControl music = Event<USMasterAudioControl>(story.transform, 0.2f);
		music.playlistName = "Act_04_Monster";
		USMasterAudioControl bus = Event<USMasterAudioControl>(story.transform, 0.3f);
		bus.audioControlAction = USMasterAudioControl.AudioControlAction.StopBus;
		bus.busName = "Ambiance";
		USChangeFollowerRequirements believe = Event<USChangeFollowerRequirements>(story.transform, 0.4f);
		believe.targetVillager = villager;
		believe.progressionMarkerRequirement = "";
		trigger = Saved<TriggerSequence>("StoryTrigger", root, 14, new Vector3(6f, 0f, 0f));
		trigger.gameObject.AddComponent<BoxCollider>().isTrigger = true;
		trigger.sequenceToPlay = story;
	}

	Vector3 savedAt; // the innovator's position when the first move saved

	/// <summary>Plays a fresh game, changes every saved kind from its start, and saves with the first move.</summary>
	void PlayChangeAndSave()
	{
		ExtendMain = Build;
		StartToGame();
		// Teleporting onto the trigger plays the story and spends it, so activatedOnce is saved as
		// true.
		Levels.Innovator.Teleport(trigger.transform.position);
		Wait(1f);
		obstacle.DestroyNow();
		wonder.transform.position = new Vector3(-14f, 0f, 12f);
		switched.SetActive(false);
		potato.SetActive(false);
		// Changes one thing of every saved kind away from how it was built.
		pile.RemoveWaste(4);
		storage.AddWaste(5);
		tree.Wither();
		gate.GetComponentInChildren<Animator>().SetTrigger("Open");
		monster.GetComponentInChildren<Animator>().SetTrigger("FallDown");
		monster.GetComponentInChildren<BlendShapeCycler>().currentBlendPercentage = 40f;
		Game.DoResearch("Basket", false);
		reward.wonderPlaced = true;
		loop.Play();
		Wait(0.2f);
		// The one-frame click is the first move and writes the save. The load test expects the
		// innovator back at exactly this position.
		savedAt = Levels.Innovator.transform.position;
		Input.SetMousePosition(new Vector3(900f, 360f, 0f));
		Input.SetMouseButton(0, true);
		Program.Frames(1);
		Input.SetMouseButton(0, false);
	}

	/// <summary>A fresh engine with the same levels and PlayerPrefs folder, started to the main menu.</summary>
	static void RestartAndMenu()
	{
		// Prefs are flushed before the engine reset so that the new engine reads the same save.
		// RegisterAll registers the levels again, including this test's ExtendMain.
		PlayerPrefs.Save();
		Engine.Reset();
		RegisterAll();
		StartToMainMenu();
	}

	/// <summary>Restarts, then play (which loads the save).</summary>
	static void RestartAndPlay()
	{
		RestartAndMenu();
		// Pressing Play with a save present loads it; two seconds let the load and the restored
		// state settle.
		Program.Command("press PlayButton");
		Wait(2f);
	}

	[Fact]
	public void SavedWorldComesBackInAFreshLevel()
	{
		PlayChangeAndSave();
		RestartAndPlay();

		Assert.True(obstacle.destroyed);
		Assert.False(obstacle.gameObject.activeSelf);
		Assert.Equal(new Vector3(-14f, 0f, 12f), wonder.transform.position);
		Assert.False(switched.activeSelf);
		Assert.False(potato.activeSelf);
		// The pile keeps its count of 6 after 4 were removed, and storage keeps the 5 that were
		// added.
		Assert.Equal(6, pile.wasteCount);
		Assert.Contains(villager, Levels.Innovator.followers);
		Assert.True(trigger.activatedOnce);
		Assert.False(trigger.collider.enabled);
		Assert.True(loop.IsPlaying);
		Assert.Same(storage, Game.storageArea);
		Assert.Equal(5, storage.wasteCount);
		Assert.True(tree.withered);
		// Animator states come back by name, both the gate's opened state and the monster's fall.
		Assert.True(gate.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Take 001"));
		Assert.True(monster.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).IsName("MonsterFall"));
		Assert.Equal(40f, monster.GetComponentInChildren<BlendShapeCycler>().currentBlendPercentage);
		Assert.True(Game.IsProgressionDone("Obstacle_Cleared"));
		Assert.True(Game.IsResearched("Basket"));
		Assert.Equal("Close", Game.followCamera.currentPreset.presetName);
		Assert.Equal("Objective_FeedMonster", MainMenuManager.instance.GetPanel<GamePanel>().currentObjective);
		Assert.Equal("Act_04_Monster", MasterAudio.CurrentPlaylistName);
		// The stopped bus is restored in MasterAudio and in the game's own list.
		Assert.Contains("Ambiance", MasterAudio.StoppedBuses);
		Assert.Contains("Ambiance", Game.stoppedBusses);
		// The reward keeps its model's 0.5 offset when it comes back placed.
		Assert.Equal(0.5f, reward.objectToOffset.transform.localPosition.y);
		Assert.Equal(savedAt, Levels.Innovator.transform.position);
	}

	[Fact]
	public void SaveOfAnotherOrNoVersionIsWipedAndClearRemovesTheSaveAndReloads()
	{
		string data = SaveGameManager.savegameName, version = SaveGameManager.savegameVersionKey;
		// A version string other than savegameVersionString wipes both keys at start. A save with
		// no version key at all is wiped on the next start too.
		PlayerPrefs.SetString(version, "preQA_0.2.2");
		PlayerPrefs.SetString(data, "old");
		StartToMainMenu();
		Assert.False(PlayerPrefs.HasKey(data) || PlayerPrefs.HasKey(version));
		PlayerPrefs.SetString(data, "old");
		RestartAndMenu();
		Assert.False(PlayerPrefs.HasKey(data));

		// A save of this version stays; another name is cleared alone, the main one with its version and a restart.
		PlayerPrefs.SetString(version, SaveGameManager.savegameVersionString);
		PlayerPrefs.SetString(data, "current");
		PlayerPrefs.SetString("Slot2", "other");
		RestartAndMenu();
		LoadStartingScenes loader = Loader;
		// Clearing another name removes only that key, and the main save, its version and the
		// Resume label stay.
		Game.GetComponent<SaveGameManager>().ClearSavegame("Slot2");
		Assert.False(PlayerPrefs.HasKey("Slot2"));
		Assert.True(PlayerPrefs.HasKey(data) && PlayerPrefs.HasKey(version));
		Assert.Equal(Localization.Get("UI_Resume"), MenuManager.GetPanel<MainMenuPanel>().playButtonLabel.text);
		Program.Command("press OptionsButton");
		Program.Command("press ClearButton");
		// Clearing the main save removes both keys, then reloads. After eight seconds there is a
		// new loader and the label reads Play.
		Program.Command("press AcceptButton");
		Assert.False(PlayerPrefs.HasKey(data) || PlayerPrefs.HasKey(version));
		Wait(8f);
		Assert.NotSame(loader, Loader);
		Assert.Equal(Localization.Get("UI_Play"), MenuManager.GetPanel<MainMenuPanel>().playButtonLabel.text);
	}

	[Fact]
	public void UnknownIdStopsTheLoadAtItsSectionWithTheEarlierSectionsApplied()
	{
		PlayChangeAndSave();
		string blob = PlayerPrefs.GetString(SaveGameManager.savegameName);
		string n = System.Environment.NewLine;
		// The villagers' section begins with its header line and then an id line. Rewriting the
		// Mayor's 8 to 99 leaves an id that matches no object.
		PlayerPrefs.SetString(SaveGameManager.savegameName, blob.Replace("Villagers_Start" + n + "8" + n, "Villagers_Start" + n + "99" + n));
		RestartAndPlay();

		// The load logs the unknown id and stops there. Sections before it, the pile and the
		// potato, are applied, while later ones are not: the trigger, the progression marker and
		// the innovator's position.
		Assert.Contains("[Error] No villager found for ID : 99", Engine.Log);
		Assert.Equal(6, pile.wasteCount);
		Assert.False(potato.activeSelf);
		Assert.False(trigger.activatedOnce);
		Assert.False(Game.IsProgressionDone("Obstacle_Cleared"));
		Assert.NotEqual(savedAt, Levels.Innovator.transform.position);
	}
}
