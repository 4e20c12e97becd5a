/*
 * Writes the state of the level's gameplay objects into one line-based text record in PlayerPrefs
 * and restores it. Start gathers every component of each saved type under gameplayObjectsRoot,
 * inactive ones included, after discarding any main save whose stored version string is missing or
 * differs from savegameVersionString. SaveGame writes each type as a section framed by Start and
 * End marker lines, each entry led by its SavegameUniqueId string, then appends GameManager and
 * innovator data; LoadGame reads the sections back in exactly that order, matching entries by ID.
 * ClearSavegame deletes a record and, for the main save, reloads the first scene.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Solvino;

public class SaveGameManager : MonoBehaviour
{

	public GameObject gameplayObjectsRoot;
	/// <summary>
	/// Objects whose only saved state is activeSelf; each needs a SavegameUniqueId component, since
	/// both saving and loading read it through GetComponent.
	/// </summary>
	public List<GameObject> objectsActivation = new List<GameObject>();
	List<DestructibleObject> destructibleObjects = new List<DestructibleObject>();
	List<Wonder> wonders = new List<Wonder>();
	List<SingleWaste> potatoes = new List<SingleWaste>();
	[HideInInspector]
	public List<WastePile> wastePiles = new List<WastePile>();
	List<TriggerSequence> sequenceTriggers = new List<TriggerSequence>();
	List<JaltaVan.USSequencer> sequences = new List<JaltaVan.USSequencer>();
	List<Villager> villagers = new List<Villager>();
	[HideInInspector]
	public List<StorageArea> storages = new List<StorageArea>();
	List<PotatoTree> potatoTrees = new List<PotatoTree>();
	List<Gate> gates = new List<Gate>();
	List<Monster> monsters = new List<Monster>();

	/// <summary>
	/// One buffer reused by every save, created with a capacity of 102,400 characters and reset by
	/// setting Length to 0.
	/// </summary>
	StringBuilder stringBuilder = new StringBuilder(1024 * 100);

    /// <summary>
    /// Main PlayerPrefs key; only this key gets the version tag and a scene reload on clear, while
    /// other key names passed in are stored and cleared without either.
    /// </summary>
    public static string savegameName = "SavegameData";
	public static string savegameVersionKey = "SavegameVersion";
	/// <summary>
	/// Changing this string makes Start discard any existing main save on the next launch.
	/// </summary>
	public static string savegameVersionString = "preQA_0.2.3";

	// Use this for initialization
	void Start ()
	{
		// Verify savegame version
		if(PlayerPrefs.HasKey(savegameVersionKey))
		{
			// A mismatch deletes the save with in_versionCheck true, so no scene reload happens
			// during startup.
			if(PlayerPrefs.GetString(savegameVersionKey) != savegameVersionString)
			{
				ClearSavegame(savegameName, true);
			}
		}
		else if(PlayerPrefs.HasKey(savegameName)) // If we have a savegame, but no version, clear data
		{
			ClearSavegame(savegameName, true);
		}

		// Lists are clear here
		destructibleObjects.Clear();
		wonders.Clear();
		potatoes.Clear();
		wastePiles.Clear();
		sequenceTriggers.Clear();
		sequences.Clear();
		villagers.Clear();
		storages.Clear();
		potatoTrees.Clear();
		gates.Clear();
		monsters.Clear();
		
		// Passing true includes inactive children, so objects hidden when the game was saved can
		// still be found by ID when loading.
		destructibleObjects.AddRange(gameplayObjectsRoot.GetComponentsInChildren<DestructibleObject>(true));
		wonders.AddRange(gameplayObjectsRoot.GetComponentsInChildren<Wonder>(true));
		potatoes.AddRange(gameplayObjectsRoot.GetComponentsInChildren<SingleWaste>(true));
		wastePiles.AddRange(gameplayObjectsRoot.GetComponentsInChildren<WastePile>(true));
		sequenceTriggers.AddRange(gameplayObjectsRoot.GetComponentsInChildren<TriggerSequence>(true));
		sequences.AddRange(gameplayObjectsRoot.GetComponentsInChildren<JaltaVan.USSequencer>(true));
		villagers.AddRange(gameplayObjectsRoot.GetComponentsInChildren<Villager>(true));
		storages.AddRange(gameplayObjectsRoot.GetComponentsInChildren<StorageArea>(true));
		potatoTrees.AddRange(gameplayObjectsRoot.GetComponentsInChildren<PotatoTree>(true));
		gates.AddRange(gameplayObjectsRoot.GetComponentsInChildren<Gate>(true));
		monsters.AddRange(gameplayObjectsRoot.GetComponentsInChildren<Monster>(true));
	}

	/// <summary>
	/// Deletes the record and saves PlayerPrefs; for the main key it also removes the version tag
	/// and, unless called from the startup version check, resets the main-scene flag, turns off
	/// dynamic texture loading and loads scene 0.
	/// </summary>
	public void ClearSavegame(string in_savegameName, bool in_versionCheck = false)
	{
		PlayerPrefs.DeleteKey(in_savegameName);
		if (in_savegameName == savegameName)
		{
			PlayerPrefs.DeleteKey(savegameVersionKey);
		}
		PlayerPrefs.Save();

		if (in_savegameName == savegameName && !in_versionCheck)
		{
			// Relaunch level
			MainMenuManager.instance.mainSceneLoaded = false;
			UIDynamicLoadTexture.allowLoadDynamicTextures = false;
			Application.LoadLevel(0);
		}
	}

	public void SaveGame(string in_savegameName)
	{
		if (in_savegameName == savegameName)
		{
			// The version is stamped only for the main key, matching the check in Start.
			PlayerPrefs.SetString(savegameVersionKey, savegameVersionString);
		}

		// Save!
		stringBuilder.Length = 0;

		// Destructibles
		stringBuilder.AppendLine("DestructibleObjects_Start");
		foreach (DestructibleObject item in destructibleObjects)
		{
			// The manager writes no ID here, so the loader's ID lookup relies on item.Save
			// emitting the SavegameUniqueId line first and then exactly the lines its Load reads
			// back.
			item.Save(stringBuilder);
		}
		stringBuilder.AppendLine("DestructibleObjects_End");

		// Wonders
		stringBuilder.AppendLine("Wonders_Start");
		foreach (Wonder item in wonders)
		{
			item.Save(stringBuilder);
		}
		stringBuilder.AppendLine("Wonders_End");

		// Object activation
		stringBuilder.AppendLine("ObjectActivations_Start");
		foreach (GameObject item in objectsActivation)
		{
			// Save if active or not
			stringBuilder.AppendLine(item.GetComponent<SavegameUniqueId>().stringId);
			// Two lines per entry: the ID, then 1 or 0 for activeSelf.
			stringBuilder.AppendLine(item.activeSelf ? "1" : "0");
		}
		stringBuilder.AppendLine("ObjectActivations_End");

		// Potatoes
		stringBuilder.AppendLine("Potatoes_Start");
		foreach (SingleWaste item in potatoes)
		{
			// Save if active or not
			stringBuilder.AppendLine(item.GetComponent<SavegameUniqueId>().stringId);
			stringBuilder.AppendLine(item.gameObject.activeSelf ? "1" : "0");
		}
		stringBuilder.AppendLine("Potatoes_End");

		// Wastepiles
		stringBuilder.AppendLine("WastePiles_Start");
		foreach (WastePile item in wastePiles)
		{
			item.Save(stringBuilder);
		}
		stringBuilder.AppendLine("WastePiles_End");

		// Villagers
		stringBuilder.AppendLine("Villagers_Start");
		foreach (Villager item in villagers)
		{
			item.Save(stringBuilder);
		}
		stringBuilder.AppendLine("Villagers_End");

		// TriggersSequences
		stringBuilder.AppendLine("TriggerSequences_Start");
		foreach (TriggerSequence item in sequenceTriggers)
		{
			item.Save(stringBuilder);
		}
		stringBuilder.AppendLine("TriggerSequences_End");

		// Sequencer
		stringBuilder.AppendLine("Sequences_Start");
		foreach (JaltaVan.USSequencer item in sequences)
		{
			stringBuilder.AppendLine(item.GetComponent<SavegameUniqueId>().stringId);
			// Only a sequence that is both playing and flagged by IsLopping is recorded as 1.
			if(item.IsPlaying && item.IsLopping)
			{
				stringBuilder.AppendLine("1");
			}
			else
			{
				stringBuilder.AppendLine("0");
			}
		}
		stringBuilder.AppendLine("Sequences_End");
		
		// Storages
		stringBuilder.AppendLine("Storages_Start");
		foreach (StorageArea item in storages)
		{
			item.Save(stringBuilder);
		}
		stringBuilder.AppendLine("Storages_End");

		// PotatoTree
		stringBuilder.AppendLine("PotatoTrees_Start");
		foreach (PotatoTree item in potatoTrees)
		{
			item.Save(stringBuilder);
		}
		stringBuilder.AppendLine("PotatoTrees_End");

		// Gates
		stringBuilder.AppendLine("Gates_Start");
		foreach (Gate item in gates)
		{
			item.Save(stringBuilder);
		}
		stringBuilder.AppendLine("Gates_End");

		// Monsters
		stringBuilder.AppendLine("Monsters_Start");
		foreach (Monster item in monsters)
		{
			item.Save(stringBuilder);
		}
		stringBuilder.AppendLine("Monsters_End");

		// Game Manager (advancements, inventory, etc)
		GameManager.Instance.Save(stringBuilder);
		// These two write no markers, so their Load calls must run right after Monsters_End, in
		// this same order.
		GameManager.Instance.innovator.Save(stringBuilder);

		// Write to savegame (StringBuilder can also be replaced by MemoryStream, but for now it's easier to debug with Unity console with a StringBuilder)
		PlayerPrefs.SetString(in_savegameName, stringBuilder.ToString());
		PlayerPrefs.Save();
    }

	/// <summary>
	/// Only checks that the key exists; content and version are not inspected.
	/// </summary>
	public static bool HasValidSavegame(string in_savegameName)
	{
		return PlayerPrefs.HasKey(in_savegameName);
	}

	public void LoadGame(string in_savegameName)
	{
		if(!HasValidSavegame(in_savegameName))
		{
			Debug.Log("Loading with no valid savegame");
			return;
		}

		// The whole record is read sequentially, so any section that reads too few or too many
		// lines shifts every later read.
		StringReader reader = new StringReader(PlayerPrefs.GetString(in_savegameName));

		// Destructibles
		CheckForHeaderLine(reader, "DestructibleObjects_Start");

		// Each loop reads an ID line until its section's End marker; an unknown ID, including null
		// once the text runs out, normally ends the whole load.
		string lineRead = reader.ReadLine();
		while (lineRead != "DestructibleObjects_End")
		{
			// Linear search per entry, each comparison doing a GetComponent call.
			DestructibleObject elem = destructibleObjects.Find(p => p.GetComponent<SavegameUniqueId>().stringId == lineRead);

			if (elem == null)
			{
				Debug.LogError("No destructible object found for ID : " + lineRead);
				// Returning here skips all later sections, including the GameManager and innovator
				// data, so those keep their current scene state.
				return;
			}

			elem.Load(reader);
			lineRead = reader.ReadLine();
		}

		// Wonders
		CheckForHeaderLine(reader, "Wonders_Start");

		lineRead = reader.ReadLine();
		while (lineRead != "Wonders_End")
		{
			Wonder elem = wonders.Find(p => p.GetComponent<SavegameUniqueId>().stringId == lineRead);

			if (elem == null)
			{
				Debug.LogError("No wonder found for ID : " + lineRead);
				return;
			}

			elem.Load(reader);
			lineRead = reader.ReadLine();
		}

		// Activation
		CheckForHeaderLine(reader, "ObjectActivations_Start");

		lineRead = reader.ReadLine();
		while (lineRead != "ObjectActivations_End")
		{
			GameObject elem = objectsActivation.Find(p => p.GetComponent<SavegameUniqueId>().stringId == lineRead);

			if (elem == null)
			{
				Debug.LogError("No object to activate found for ID : " + lineRead);
				return;
			}

			// Reads the flag line right after the ID; anything other than 1 deactivates the
			// object.
			elem.SetActive(reader.ReadLine() == "1");

			lineRead = reader.ReadLine();
		}

		// Potatoes
		CheckForHeaderLine(reader, "Potatoes_Start");

		lineRead = reader.ReadLine();
		while (lineRead != "Potatoes_End")
		{
			SingleWaste potato = potatoes.Find(p => p.GetComponent<SavegameUniqueId>().stringId == lineRead);
			// Potatoes are matched as components but toggled through their GameObject.
			GameObject elem = potato != null ? potato.gameObject : null;

			if (elem == null)
			{
				Debug.LogError("No potato found for ID : " + lineRead);
				return;
			}

			elem.SetActive(reader.ReadLine() == "1");

			lineRead = reader.ReadLine();
		}

		// Wastepiles
		CheckForHeaderLine(reader, "WastePiles_Start");

		lineRead = reader.ReadLine();
		while (lineRead != "WastePiles_End")
		{
			WastePile elem = wastePiles.Find(p => p.GetComponent<SavegameUniqueId>().stringId == lineRead);

			if (elem == null)
			{
				Debug.LogError("No waste pile found for ID : " + lineRead);
				return;
			}

			elem.Load(reader);
			lineRead = reader.ReadLine();
		}

		// Villagers
		CheckForHeaderLine(reader, "Villagers_Start");

		lineRead = reader.ReadLine();
		while (lineRead != "Villagers_End")
		{
			Villager elem = villagers.Find(p => p.GetComponent<SavegameUniqueId>().stringId == lineRead);

			if (elem == null)
			{
				Debug.LogError("No villager found for ID : " + lineRead);
				return;
			}

			elem.Load(reader);
			lineRead = reader.ReadLine();
		}


		// TriggersSequences
		CheckForHeaderLine(reader, "TriggerSequences_Start");

		lineRead = reader.ReadLine();
		while (lineRead != "TriggerSequences_End")
		{
			TriggerSequence elem = sequenceTriggers.Find(p => p.GetComponent<SavegameUniqueId>().stringId == lineRead);

			if (elem == null)
			{
				Debug.LogError("No TriggerSequence found for ID : " + lineRead);
				return;
			}

			elem.Load(reader);
			lineRead = reader.ReadLine();
		}

		// Sequencer
		CheckForHeaderLine(reader, "Sequences_Start");

		lineRead = reader.ReadLine();
		while (lineRead != "Sequences_End")
		{
			JaltaVan.USSequencer elem = sequences.Find(p => p.GetComponent<SavegameUniqueId>().stringId == lineRead);

			if (elem == null)
			{
				Debug.LogError("No sequence found for ID : " + lineRead);
				return;
			}

			// Start sequence
			if(reader.ReadLine() == "1")
			{
				// Play is the only action taken; a 0 flag does not stop a sequence that is already
				// running.
				elem.Play();
			}

			lineRead = reader.ReadLine();
		}


		// Storages
		CheckForHeaderLine(reader, "Storages_Start");

		lineRead = reader.ReadLine();
		while (lineRead != "Storages_End")
		{
			StorageArea elem = storages.Find(p => p.GetComponent<SavegameUniqueId>().stringId == lineRead);

			if (elem == null)
			{
				Debug.LogError("No storage found for ID : " + lineRead);
				return;
			}

			elem.Load(reader);
			lineRead = reader.ReadLine();
		}

		// PotatoTree
		CheckForHeaderLine(reader, "PotatoTrees_Start");

		lineRead = reader.ReadLine();
		while (lineRead != "PotatoTrees_End")
		{
			PotatoTree elem = potatoTrees.Find(p => p.GetComponent<SavegameUniqueId>().stringId == lineRead);

			if (elem == null)
			{
				Debug.LogError("No potato tree found for ID : " + lineRead);
				return;
			}

			elem.Load(reader);
			lineRead = reader.ReadLine();
		}

		// Gates
		CheckForHeaderLine(reader, "Gates_Start");

		lineRead = reader.ReadLine();
		while (lineRead != "Gates_End")
		{
			Gate elem = gates.Find(p => p.GetComponent<SavegameUniqueId>().stringId == lineRead);

			if (elem == null)
			{
				Debug.LogError("No gate found for ID : " + lineRead);
				return;
			}

			elem.Load(reader);
			lineRead = reader.ReadLine();
		}

		// Monsters
		CheckForHeaderLine(reader, "Monsters_Start");

		lineRead = reader.ReadLine();
		while (lineRead != "Monsters_End")
		{
			Monster elem = monsters.Find(p => p.GetComponent<SavegameUniqueId>().stringId == lineRead);

			if (elem == null)
			{
				Debug.LogError("No monster found for ID : " + lineRead);
				return;
			}

			elem.Load(reader);
			lineRead = reader.ReadLine();
		}
		// GameManager (advancement, innovator, etc)
		GameManager.Instance.Load(reader);
		GameManager.Instance.innovator.Load(reader);
	}

	/// <summary>
	/// Consumes one line and only logs when it differs from the expected marker; loading then
	/// carries on from the next line regardless.
	/// </summary>
	void CheckForHeaderLine(StringReader in_reader, string in_reference)
	{
		string lineRead = in_reader.ReadLine();
		
		if(lineRead != in_reference)
		{
			Debug.LogError("Bad read : " + lineRead);
		}
	}
}
