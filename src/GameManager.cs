/*
 * Holds game-wide state as a lazily created singleton: the research list, progression markers read
 * from a text resource, conversation polish rows read from a CSV resource, and references to the
 * player, camera, storage and villagers. Awake builds the progression map, and Start fills the
 * research map, hides research objects and finds scene components. Each frame, Update fires
 * resource-gathering milestones and turns mouse or single-touch presses into press and release
 * messages on raycast hits. Save and Load write and read one shared line sequence, so their orders
 * must stay matched.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using System.Text;

/// <summary>
/// One research entry. GameManager keys it by its trimmed name and saves its hidden and researched
/// flags. Start switches its objectsToSetActive off, and they are switched on when it is researched
/// without the buy sequence.
/// </summary>
[System.Serializable]
public class Research
{
	public enum ResearchType
	{
		PreCrisis,
		PostCrisis
	}
	
	public enum BoughtItemType
	{
		SmallGood,
		Wonder
	}
	
	public enum TutorialType
	{
		Wonder,
		Destructible,
		Pile
	}
	
	public string name;
	
	public ResearchType researchType;
	
	public int wasteCost;
	
	public bool hidden;
	
	/// <summary>
	/// Once this is true, DoResearch returns early, so a research runs its effects at most once.
	/// </summary>
	public bool researched;
	
	public JaltaVan.USSequencer sequenceToFire;

	[LoadFromResourcesFileAttribute("ProgressionMarkers")]	
	public string progressionMarker;
	
	public GameObject boughtItemObject;//can be empty object too
	
	public string boughtItemSpriteName;
	
	public string itemNameLocalizationKey;
	
	public List<string> villagerRequirementText = new List<string>();
	
	public List<GameObject> objectsToSetActive = new List<GameObject>();
	
	public BoughtItemType boughtItemType;
	
	public float spawnedItemScale = 1.0f;
}

/// <summary>
/// One line of the ProgressionMarkers resource. name keeps the raw line while the lookup key is
/// trimmed, and done is saved in list order.
/// </summary>
[System.Serializable]
public class ProgressionMarker
{
	public string name;
	public bool done;
}

/// <summary>
/// A resource threshold that GameManager.Update checks every frame. When the held amount of
/// resourceType reaches resourceAmount and any required marker is done, the entry sets its marker
/// and replays its sequence.
/// </summary>
[System.Serializable]
public class ResourceGatheringProgressionData
{
	public CarryableType resourceType;
	public int resourceAmount;
	
	[LoadFromResourcesFileAttribute("ProgressionMarkers")]	
	public string requiredProgressionMarker;
	
	[LoadFromResourcesFileAttribute("ProgressionMarkers")]	
	public string progressionMarkerToSet;
	public JaltaVan.USSequencer sequenceToFire;
	
	/// <summary>
	/// Set when the entry fires. With fireOnce set, the entry is also removed from the tracked
	/// list.
	/// </summary>
	[HideInInspector]
	public bool fired = false;
	public bool fireOnce = true;
}

[System.Serializable]
public class DebugSkipPoint
{
	[LoadFromResourcesFileAttribute("ProgressionMarkers")]	
	public string lastProgressionMarkerToSet;
	public Transform teleportPoint;
	public KeyCode keyboardButton = KeyCode.Alpha1;
	public List<GameObject> objectsToActivate = new List<GameObject>();
	public List<GameObject> objectsToDeactivate = new List<GameObject>();
}

/// <summary>
/// One row of the ConversationPolish CSV, keyed by its first column; cells holding "-" are stored
/// as empty strings.
/// </summary>
[System.Serializable]
public class ConversationPolishData
{
	public string locKey;
	public string emotion;
	public string animationTrigger;
	public string fxGroup;
	public string audio;
}

public class GameManager: MonoBehaviour
{
	//===============================================================================
	// Accessors
	//===============================================================================
	private static GameManager instance = null;
	/// <summary>
	/// On the first access with no instance, asks the utility helper to fill instance from the
	/// GameManager prefab path; later accesses return the cached object.
	/// </summary>
	public static GameManager Instance
	{
		get
		{
			if( instance == null )
			{
				Solvino.Util.GetSingletonWithPrefab<GameManager>( ref instance, "Prefabs/Game/GameManager" );
			}
		
			return instance;
		}
	}
	
	public GameObject artParent;
	public GameObject gameplayObjectsParent;
	public GameObject spotPrefab;
	public Material missingVillagerMaterial;
	public Material availableVillagerMaterial;
	public GameObject potatoBitPrefab;
	public GameObject potatoWitherParticlePrefab;
	public GameObject exclamationMarkPrefab;
	public GameObject tapIndicatorPrefab;
	public GameObject dropObjectPuffPrefab;
	[HideInInspector]
	public CarryableType currentAllowedCarryable;//potatoes or peels
	[HideInInspector]
	public Research.ResearchType currentResearchType = Research.ResearchType.PreCrisis;
	[HideInInspector]
	public StorageArea storageArea;//current storage, there can be multiple storages, this is the one in use
	[HideInInspector]
	public FollowCamera followCamera;
	[HideInInspector]
	public ResearchCenter researchCenter;
	[HideInInspector]
	public Innovator innovator;
	[HideInInspector]
	public PlayerMovement playerMovement;
	[HideInInspector]
	public SaveGameManager saveGameManager;
	
	public GameObject speechBubblePrefab;
	public GameObject speechBubbleBelowPrefab;
	public GameObject speechBubbleNumbersPrefab;
	/// <summary>
	/// Built in Start from research, keyed by trimmed name; a repeated name makes Dictionary.Add
	/// throw.
	/// </summary>
	private Dictionary<string, Research> researchMap = new Dictionary<string, Research>();
	public List<Research> research = new List<Research>();
	
	public GameObject dreamSequenceFadeOutPlane;
	[HideInInspector]
	public Material dreamSequenceMaterialInstance;
	
	[HideInInspector]
	public Ambiances lastAmbianceStarted;
	
	/// <summary>
	/// Values are the same objects as in progressionMarkers, so marking a marker through the map
	/// changes what Save writes.
	/// </summary>
	private Dictionary<string, ProgressionMarker> progressionMap = new Dictionary<string, ProgressionMarker>();
	public List<DebugSkipPoint> debugSkipPoints = new List<DebugSkipPoint>();
	public List<ProgressionMarker> progressionMarkers = new List<ProgressionMarker>();
	public bool followAfterTaskDone = true;
	public bool canAssignTrashBits = true;
	public float distanceForFollowersRequirements = 6.0f;

	[HideInInspector]
	public List<Villager> villagers = new List<Villager>();//will be populated by villagers at Awake
	
	public int maxCarryQuantityPotatoes = 1000;
	public int maxCarryQuantityPeels = 30;

	public List<ResourceGatheringProgressionData> resourceProgressionToTrack = new List<ResourceGatheringProgressionData>();
	
	[HideInInspector]
	public string currentPlaylist;
	
	[HideInInspector]
	public bool canPlayAnimEventSounds;
	
	public GoogleAnalyticsV3 googleAnalyticsGlobal;
	public string GAGlobalAccountTrackingCode = "UA-00000000-1";
	public string GAProjectAccountTrackingCode = "UA-00000000-2";
		
	/// <summary>
	/// Ends the analytics session, logs a game-end event, then dispatches queued hits before the
	/// application closes.
	/// </summary>
	void OnApplicationQuit()
	{
		googleAnalyticsGlobal.StopSession();
		googleAnalyticsGlobal.LogEvent("Google Analytics", "Auto Instrumentation", "Game End", 0L);
        googleAnalyticsGlobal.DispatchHits();
	}

	/// <summary>
	/// Maps a language display name to a two-letter code for analytics: Québécois gives "fr" like
	/// Français, and any unlisted name falls back to "en".
	/// </summary>
	string GetLanguageCode(string in_language)
	{
		if(in_language == "English"){return "en";}
		if(in_language == "Français"){return "fr";}
		if(in_language == "Québécois"){return "fr";}
		if(in_language == "Português"){return "pt";}
		if(in_language == "Deutsch"){return "de";}
		if(in_language == "Italiano"){return "it";}
	
		return "en";//default
	}
	
	/// <summary>
	/// Static, so the first-action event is logged once per application run, even across scene
	/// reloads.
	/// </summary>
	static bool firstActionDone = false;

	/// <summary>
	/// Static, so only the first GameManager Start in a run opens the analytics session and sends
	/// the page view.
	/// </summary>
	static bool GASessionStarted = false;
	
	public void OnFirstAction()
	{
		if(!firstActionDone)
		{
			firstActionDone = true;
			googleAnalyticsGlobal.LogEvent(new EventHitBuilder()
				.SetEventCategory("Production interactive")
				.SetEventAction("/interactif/jaimelespatates/user_begin")
				.SetCustomDimension(2, GetLanguageCode(Localization.language))
				.SetCustomDimension(3, "jaimelespatates")
			);
		}
	}
	
	public bool IsCoastAmbianceActive()
	{
		return lastAmbianceStarted == Ambiances.Coast;
	}
	
	public bool IsVillageAmbianceActive()
	{
		return lastAmbianceStarted == Ambiances.Village;
	}
	
	/// <summary>
	/// Potato gives maxCarryQuantityPotatoes; every other type, peels included, gives
	/// maxCarryQuantityPeels.
	/// </summary>
	public int GetMaxCarryQuantity()
	{
		if(currentAllowedCarryable == CarryableType.Potato){return maxCarryQuantityPotatoes;}
		
		return maxCarryQuantityPeels;
	}
	
	public float buttonPromptShortDelay = 0.5f;
	public float buttonPromptLongDelay = 2.0f;
	public int charactersForLongPrompt = 10;
	public float colliderMaxTapTime = 0.4f;
	
	/// <summary>
	/// Splits the ProgressionMarkers text on newlines into one marker per line, in file order, then
	/// keys each marker by its trimmed name. The map is not cleared here, so this is meant to run
	/// once per object, from Awake. A repeated trimmed name makes Add throw.
	/// </summary>
	public void CreateProgressionMapFromFile()
	{
		TextAsset file = Resources.Load("ProgressionMarkers") as TextAsset;
		
		List<string> linesList = new List<string>(file.text.Split('\n'));
		
		progressionMarkers.Clear();
		foreach(string line in linesList)
		{
			ProgressionMarker marker = new ProgressionMarker();
			marker.name = line;
			progressionMarkers.Add(marker);
		}
		
		//now create the map from the parsed file
		for(int i = 0; i < progressionMarkers.Count; ++i)
		{
			// Trimming drops trailing carriage returns and spaces. Every lookup below trims too,
			// so it still matches lines from files saved with either line ending.
			progressionMap.Add(progressionMarkers[i].name.Trim(),progressionMarkers[i]);
		}
	}
	
	[HideInInspector]
	public Dictionary<string, ConversationPolishData> conversationPolishDataMap = new Dictionary<string, ConversationPolishData>();
	
	/// <summary>
	/// Treats the first CSV row as the header naming the columns and passes each later row to
	/// AddConversationPolishCSVLine. A missing resource leaves the map empty.
	/// </summary>
	void CreateConversationPolishDataMapFromFile()
	{
		byte[] file = null;
		TextAsset asset = Resources.Load<TextAsset>("ConversationPolish");
		if(asset != null)
		{
			file = asset.bytes;
		}
		
		if (file == null)
		{
			return;
		}
		
		ByteReader reader = new ByteReader(file);
		
		BetterList<string> header = reader.ReadCSV();
		BetterList<string> import = new BetterList<string>();
		
		foreach (string used in header)
		{
			import.Add(used);
		}
		
		// Stops at the first null or empty row; rows with an empty first cell are skipped.
		for (; ; )
		{
			BetterList<string> values = reader.ReadCSV();
			
			if (values == null || values.size == 0)
			{
				break;
			}
			
			if (string.IsNullOrEmpty(values[0]))
			{
				continue;
			}
			
			AddConversationPolishCSVLine(import, values);
		}
	}

	/// <summary>
	/// Fills a ConversationPolishData by matching each cell to its header name, so column order
	/// does not matter and unknown columns are ignored. The first row for an id wins; later
	/// duplicates are dropped. Example: header Key,EMOTION,AUDIO and row greet,-,hello give an
	/// empty emotion, audio "hello" and no locKey.
	/// </summary>
	void AddConversationPolishCSVLine(BetterList<string> in_header, BetterList<string> in_newValues)
	{
		string id = in_newValues[0];
		
		if(string.IsNullOrEmpty(id))
		{
			return;
		}
		
		if(!conversationPolishDataMap.ContainsKey(id))
		{
			ConversationPolishData data = new ConversationPolishData();
			
			for(int i = 0; i < in_newValues.size; ++i)
			{
				if(in_header[i] == "LOC_KEY"){data.locKey = in_newValues[i];}
				else if(in_header[i] == "EMOTION"){data.emotion = in_newValues[i] == "-" ? string.Empty : in_newValues[i];}
				else if(in_header[i] == "ANIMATION_TRIGGER"){data.animationTrigger = in_newValues[i] == "-" ? string.Empty : in_newValues[i];}
				else if(in_header[i] == "FX_GROUP"){data.fxGroup = in_newValues[i] == "-" ? string.Empty : in_newValues[i];}
				else if(in_header[i] == "AUDIO"){data.audio = in_newValues[i] == "-" ? string.Empty : in_newValues[i];}
	        }
	        
	        conversationPolishDataMap.Add(id, data);
		}
	}
	
	/// <summary>
	/// Runs before any Start in the loaded scene, so other components can query markers from their
	/// own Start.
	/// </summary>
	void Awake()
	{
		CreateProgressionMapFromFile();
	}
	
	/// <summary>
	/// Any object the innovator holds belongs to the previous type, so it is destroyed and the
	/// basket shown empty.
	/// </summary>
	public void SetCurrentAllowedCarryable(CarryableType in_newType)
	{
		currentAllowedCarryable = in_newType;
		
		if(innovator.carriedObject != null)
		{
			innovator.carriedObject.GetComponent<SingleWaste>().DestroyCarryable();
			innovator.SetBasketState(Character.BasketStates.BasketEmpty);
		}
	}
	
	void Start()
	{
		if(MainMenuManager.instance == null)
		{
			Debug.Log("No main menu!");
			Application.LoadLevelAdditive("menu");
		}
		MainMenuManager.instance.mainSceneLoaded = true;
		CreateConversationPolishDataMapFromFile();
		
		if(!GASessionStarted)
		{
			GASessionStarted = true;
			googleAnalyticsGlobal.StartSession();//this is reset for every level, this is app session not page session
			StartCoroutine(DoGAPageView());
		}
		
		saveGameManager = GetComponent<SaveGameManager>();
		
		// Reading .material gives this renderer its own material instance, so later colour fades
		// leave the shared asset untouched. The plane starts fully transparent black and hidden.
		dreamSequenceMaterialInstance = dreamSequenceFadeOutPlane.GetComponent<Renderer>().material;
		dreamSequenceMaterialInstance.color = new Color(0.0f,0.0f,0.0f,0.0f);
		dreamSequenceFadeOutPlane.SetActive(false);
		
		followCamera = FindObjectOfType<FollowCamera>();
		researchCenter = FindObjectOfType<ResearchCenter>();

		// Keys each research by its trimmed name and switches off its non-null objectsToSetActive,
		// so they appear only once researched.
		foreach(Research researchObject in research)
		{
			researchMap.Add(researchObject.name.Trim(), researchObject);
			//objects are stored inactive in the main scene, but set them inactive here roughtly equivalent to not researched
			for(int i = 0; i < researchObject.objectsToSetActive.Count; ++i)
			{
				if(researchObject.objectsToSetActive[i] != null)
				{
					researchObject.objectsToSetActive[i].SetActive(false);
				}
			}
		}
		
		innovator = FindObjectOfType<Innovator>();
		playerMovement = FindObjectOfType<PlayerMovement>();
		
		// Sets the playlist volume to 1 with a fade time of 0, before starting it.
		MasterAudio.FadePlaylistToVolume(1.0f,0.0f);
		MasterAudio.StartPlaylist("Act_03_Waiting");//should be enough to run the default playlist for a level
		currentPlaylist = "Act_03_Waiting";
	}
	
	/// <summary>
	/// Waits half a second for the session just started, then logs the page view with the language
	/// code as a custom dimension.
	/// </summary>
	IEnumerator DoGAPageView()
	{
		yield return new WaitForSeconds(0.5f);//careful, waiting for demand for session to start
		
		googleAnalyticsGlobal.LogScreen(new AppViewHitBuilder()
			.SetScreenName("/interactif/jaimelespatates/")
			.SetCustomDimension(1, "Anonymous")
			.SetCustomDimension(2, GetLanguageCode(Localization.language))
			.SetCustomDimension(3, "jaimelespatates")
		);
	}
	
	/// <summary>
	/// Transforms hit by the last press. A release only notifies objects that are in this list and
	/// hit again, so dragging off an object is not a click on it.
	/// </summary>
	private List<Transform> touchedObjectsOnDown = new List<Transform>();
	
	void Update()
	{
		// Fires at most one milestone per frame, because the loop breaks after the first match. A
		// fireOnce entry is removed after firing; any other entry fires again on each frame its
		// conditions hold. Example: resourceAmount 20, 25 peels in storage and no required marker
		// fires at once.
		for(int i = 0; i < resourceProgressionToTrack.Count; ++i)
		{
			if(resourceProgressionToTrack[i].resourceType == currentAllowedCarryable)
			{
				if(!resourceProgressionToTrack[i].fired || !resourceProgressionToTrack[i].fireOnce)
				{
					if(GetAvailableResourceCount(currentAllowedCarryable) >= resourceProgressionToTrack[i].resourceAmount)
					{
						if(string.IsNullOrEmpty(resourceProgressionToTrack[i].requiredProgressionMarker) || IsProgressionDone(resourceProgressionToTrack[i].requiredProgressionMarker))
						{
							resourceProgressionToTrack[i].fired = true;
							// MarkProgressionDone ignores empty names, so progressionMarkerToSet
							// may be left blank.
							MarkProgressionDone(resourceProgressionToTrack[i].progressionMarkerToSet);
							if(resourceProgressionToTrack[i].sequenceToFire != null)
							{
								resourceProgressionToTrack[i].sequenceToFire.Stop();
								resourceProgressionToTrack[i].sequenceToFire.Play();
							}
							
							if(resourceProgressionToTrack[i].fireOnce)
							{
								resourceProgressionToTrack.RemoveAt(i);
							}
							break;
						}
					}
				}
			}
		}
		
		if( !MainMenuManager.instance.GetPanel<GamePanel>().IsWaitingForFullscreenClick() && MainMenuManager.instance.currentPanel != MainMenuManager.instance.GetPanel<ResearchPanel>() )//main menu or fullscreen panel catch all clicks
		{
			if( Input.GetMouseButtonDown( 0 ) ||
				( Input.touchCount == 1 && Input.touches[0].phase == TouchPhase.Began ) )
			{
				// A single touch uses the touch position, otherwise the mouse position. Every
				// collider within 150 units along the ray gets the message, not only the nearest.
				Ray ray = 
					Input.touchCount == 1 ? Camera.main.ScreenPointToRay( Input.touches[0].position ) :
					Camera.main.ScreenPointToRay( Input.mousePosition );
				RaycastHit[] hitInfo = Physics.RaycastAll( ray, 150 );
				
				for( int i = 0; i < hitInfo.Length; ++i )
				{
					touchedObjectsOnDown.Add( hitInfo[i].transform );
					hitInfo[i].transform.SendMessage( "OnPressedClickTouch", SendMessageOptions.DontRequireReceiver );
				}
			}
			else if(
				Input.GetMouseButtonUp(0) ||
				( Input.touchCount == 1 && Input.touches[0].phase == TouchPhase.Ended ) )
			{
				Ray ray = 
					Input.touchCount == 1 ? Camera.main.ScreenPointToRay( Input.touches[0].position ) :
					Camera.main.ScreenPointToRay( Input.mousePosition );
				RaycastHit[] hitInfo = Physics.RaycastAll( ray, 150 );
				
				for( int i = 0; i < hitInfo.Length; ++i )
				{
					if(touchedObjectsOnDown.Contains(hitInfo[i].transform))
					{
						hitInfo[i].transform.SendMessage( "OnReleasedClickTouch", SendMessageOptions.DontRequireReceiver );
					}
				}
			}
			else if(touchedObjectsOnDown.Count > 0 && Input.touchCount == 0 && !Input.GetMouseButton(0))
			{
				// Cleared only in a later frame with no touch and no mouse button held, so the
				// release frame above still sees the pressed list.
				touchedObjectsOnDown.Clear();
			}
		}
	}
	
	/// <summary>
	/// Counts villagers whose IsBeliever returns true; the result is 0 for an empty list.
	/// </summary>
	public int GetBelieversCount()
	{
		int believers = 0;
		for(int i = 0; i < villagers.Count; ++i)
		{
			if(villagers[i].IsBeliever()){believers++;}
		}
		
		return believers;
	}
	
	/// <summary>
	/// Returns the first villager whose name matches exactly, or null if none does.
	/// </summary>
	public Villager GetVillagerByName(string in_villagerName)
	{
		return villagers.Find(delegate (Villager v){
			return v.villagerName == in_villagerName;});
	}
	
	/// <summary>
	/// Potatoes count only what the innovator carries, 0 when empty-handed. Peels count only the
	/// current storage area, 0 with no storage. Other types give 0.
	/// </summary>
	public int GetAvailableResourceCount(CarryableType in_resourceType)
	{
		if(in_resourceType == CarryableType.Potato)
		{
			return innovator.carriedObject == null ? 0 : innovator.carriedObject.GetComponent<SingleWaste>().quantity;
		}
		else if(in_resourceType == CarryableType.Peels)
		{
			int ret = 0;
			if(storageArea != null){ret += storageArea.wasteCount;}
			return ret;
		}
		return 0;
	}

	/// <summary>
	/// The old storage is toggled off and the new one on; setting null also cancels every
	/// villager's task.
	/// </summary>
	public void SetCurrentStorage(StorageArea in_storage)
	{
		if(storageArea != null)
		{
			storageArea.ToggleStorage(false);
		}
		storageArea = in_storage;
		if(storageArea == null)
		{
			for(int i = 0; i < villagers.Count; ++i)
			{
				villagers[i].CancelTask();
			}
		}
		else
		{
			storageArea.ToggleStorage(true);
		}
	}
	
	/// <summary>
	/// Spends from the same sources GetAvailableResourceCount reads. With no carried object or no
	/// storage, nothing is spent.
	/// </summary>
	public void SpendResources(CarryableType in_resourceType, int in_amount)
	{
		if(in_resourceType == CarryableType.Potato)
		{
			if(innovator.carriedObject != null)
			{
				innovator.carriedObject.GetComponent<SingleWaste>().RemoveQuantity(in_amount);
			}
		}
		else if(in_resourceType == CarryableType.Peels)
		{
			if(storageArea != null)
			{
				Instance.storageArea.SpendWaste(in_amount);
			}
		}
	}
	
	/// <summary>
	/// Looks up by trimmed name; an unknown name gives null.
	/// </summary>
	public Research GetResearch(string in_research)
	{
		if(researchMap.ContainsKey(in_research.Trim()))
		{
			return researchMap[in_research.Trim()];
		}
		else
		{
			return null;
		}
	}
	
	/// <summary>
	/// Only clears hidden; an unknown name is ignored.
	/// </summary>
	public void UnlockResearch(string in_research)
	{
		if(researchMap.ContainsKey(in_research.Trim()))
		{
			if(researchMap[in_research.Trim()].hidden)
			{
				researchMap[in_research.Trim()].hidden = false;
			}
		}
	}
	
	/// <summary>
	/// An unknown marker counts as not done. Pass in_trim false only with a name that already
	/// equals the trimmed key.
	/// </summary>
	public bool IsProgressionDone(string in_progressionMarkerName, bool in_trim = true)
	{
		if(progressionMap.ContainsKey(in_trim ? in_progressionMarkerName.Trim() : in_progressionMarkerName))
		{
			return progressionMap[in_trim ? in_progressionMarkerName.Trim() : in_progressionMarkerName].done;
		}
		else
		{
			return false;
		}
	}
	
	/// <summary>
	/// Null, empty or unknown names are ignored, so callers can pass optional marker fields
	/// straight in.
	/// </summary>
	public void MarkProgressionDone(string in_progressionMarkerName)
	{
		if(!string.IsNullOrEmpty(in_progressionMarkerName))
		{
			if(progressionMap.ContainsKey(in_progressionMarkerName.Trim()))
			{
				progressionMap[in_progressionMarkerName.Trim()].done = true;
			}
		}
	}
	
	/// <summary>
	/// The name must be non-null here; unknown names are ignored.
	/// </summary>
	public void MarkProgressionNotDone(string in_progressionMarkerName)
	{
		if(progressionMap.ContainsKey(in_progressionMarkerName.Trim()))
		{
			progressionMap[in_progressionMarkerName.Trim()].done = false;
		}
	}
	
	/// <summary>
	/// Resolves the research by trimmed name; an unknown name does nothing.
	/// </summary>
	public void DoResearch(string in_researchName, bool in_spendWaste)
	{
		if(researchMap.ContainsKey(in_researchName.Trim()))
		{
			DoResearch(researchMap[in_researchName.Trim()], in_spendWaste);
		}
	}
	
	/// <summary>
	/// Marks the research unhidden and researched before any effect. With in_spendWaste, the buy
	/// sequence on BuyItemFromMonster takes over. Otherwise the objects are shown and the
	/// progression marker is set right away.
	/// </summary>
	public void DoResearch(Research in_research, bool in_spendWaste)
	{
		if(in_research.researched)
		{
			//already done
			return;
		}
		
		in_research.hidden = false;
		in_research.researched = true;
		
		if(in_spendWaste)
		{
			GetComponent<BuyItemFromMonster>().DoBuySequence(in_research, instance.innovator, null, false);
		}
		else
		{
			for(int i = 0; i < in_research.objectsToSetActive.Count; ++i)
			{
				if(in_research.objectsToSetActive[i] != null)
				{
					in_research.objectsToSetActive[i].SetActive(true);
				}
			}
			
			if(!string.IsNullOrEmpty(in_research.progressionMarker))
			{
				MarkProgressionDone(in_research.progressionMarker);
			}
		}
	}
	
	public bool WasteBasketResearched()
	{
		return true;
	}
	
	/// <summary>
	/// Returns false when no research named Running exists.
	/// </summary>
	public bool RunningResearched()
	{
		if(!researchMap.ContainsKey("Running"))
		{
			return false;
		}
		
		return researchMap["Running"].researched;
	}
	
	/// <summary>
	/// Looks the name up as given, without trimming; an unknown name gives false.
	/// </summary>
	public bool IsResearched(string in_research)
	{
		if(researchMap.ContainsKey(in_research))
		{
			return researchMap[in_research].researched;
		}
		else
		{
			return false;
		}
	}
	
	/// <summary>
	/// Adds the prefab for the chosen style under the menu's speech bubble parent and starts it
	/// following the transform with the text. Returns the SpeechBubble so the caller can control
	/// it.
	/// </summary>
	public SpeechBubble ShowSpeechBubbleForTransform(Transform in_transformToFollow, string in_text, bool in_showPrompt, SpeechBubble.SpeechBubbleStyle in_style = SpeechBubble.SpeechBubbleStyle.Above)
	{
		GameObject bubble = null;
		switch(in_style)
		{
		//yea i know there's duplication, divergent style might occur
		case SpeechBubble.SpeechBubbleStyle.Above:
			bubble = NGUITools.AddChild(MainMenuManager.instance.speechBubblesParent.gameObject, speechBubblePrefab);
			break;
		case SpeechBubble.SpeechBubbleStyle.Below:
			bubble = NGUITools.AddChild(MainMenuManager.instance.speechBubblesParent.gameObject, speechBubbleBelowPrefab);
			break;
		case SpeechBubble.SpeechBubbleStyle.Numbers:
			bubble = NGUITools.AddChild(MainMenuManager.instance.speechBubblesParent.gameObject, speechBubbleNumbersPrefab);
			break;
		}
		
		SpeechBubble sb = bubble.GetComponent<SpeechBubble>();
		sb.ShowForTransform(in_transformToFollow, in_text, in_showPrompt);
		
		return sb;
	}
	
	/// <summary>
	/// Empties the carried potato stack and destroys every loose potato and potato pile found in
	/// the scene. Then every villager and the innovator are shown with an empty basket; peel
	/// objects are left alone.
	/// </summary>
	public void DestroyAllPotatoes()
	{
		if(innovator.carriedObject != null)
		{
			innovator.carriedObject.GetComponent<SingleWaste>().RemoveQuantity(innovator.carriedObject.GetComponent<SingleWaste>().quantity);
		}

		SingleWaste[] wasteObjects = FindObjectsOfType<SingleWaste>();
		for(int i = 0; i < wasteObjects.Length; ++i)
		{
			if(wasteObjects[i].carryableType == CarryableType.Potato)
			{
				wasteObjects[i].DestroyCarryable();
			}
		}
		
		WastePile[] pileObjects = FindObjectsOfType<WastePile>();
		for(int i = 0; i < pileObjects.Length; ++i)
		{
			if(pileObjects[i].carryableType == CarryableType.Potato)
			{
				pileObjects[i].DestroyPile();
			}
		}
		
		foreach(Villager v in villagers)
		{
			v.SetBasketState(Character.BasketStates.BasketEmpty);
		}
		innovator.SetBasketState(Character.BasketStates.BasketEmpty);
	}
	
	/// <summary>
	/// Finds the current language and steps back one, wrapping from the first to the last: with
	/// three languages, index 0 becomes 2.
	/// </summary>
	public void CycleLanguageLeft()
	{
		int languageIndex = 0;
		for(; languageIndex < Localization.knownLanguages.Length; ++languageIndex)
		{
			if(Localization.knownLanguages[languageIndex] == Localization.language)
			{
				if(--languageIndex < 0)
				{
					languageIndex = Localization.knownLanguages.Length - 1;
				}
				break;
			}
		}
		Localization.language = Localization.knownLanguages[languageIndex];
		
		StartCoroutine(DelayedLanguageSelectionChanged());
	}
	
	/// <summary>
	/// Steps forward one with wrap: with three languages, index 2 becomes 0.
	/// </summary>
	public void CycleLanguageRight()
	{
		int languageIndex = 0;
		for(; languageIndex < Localization.knownLanguages.Length; ++languageIndex)
		{
			if(Localization.knownLanguages[languageIndex] == Localization.language)
			{
				if(++languageIndex >= Localization.knownLanguages.Length)
				{
					languageIndex = 0;
				}
				break;
			}
		}
		Localization.language = Localization.knownLanguages[languageIndex];
		
		StartCoroutine(DelayedLanguageSelectionChanged());
	}
	
	/// <summary>
	/// Waits one frame after the change, then flags the credits and bios panels to reload and
	/// refreshes every LoadTextureByLanguage under the menu, inactive ones included.
	/// </summary>
	IEnumerator DelayedLanguageSelectionChanged()
	{
		yield return null;
			
		MainMenuManager.instance.GetPanel<CreditsPanel>().loadingDone = false;
		MainMenuManager.instance.GetPanel<BiosPanel>().loadingDone = false;
			
		LoadTextureByLanguage[] reloads = MainMenuManager.instance.GetComponentsInChildren<LoadTextureByLanguage>(true);
		for(int i = 0; i < reloads.Length; ++i)
		{
			reloads[i].ForceUpdate();
		}
	}
	
	/// <summary>
	/// Divides each stored setting (default 10) by 10; music is also scaled by 0.228, so a setting
	/// of 5 gives 0.114 for music and 0.5 for SFX.
	/// </summary>
	public void ApplyAudioSettings()
	{
		PersistentAudioSettings.MusicVolume = PlayerPrefs.GetInt("MusicVolume", 10)/10.0f * 0.228f;
		PersistentAudioSettings.MixerVolume = PlayerPrefs.GetInt("SFXVolume", 10)/10.0f;
	}
	
	/// <summary>
	/// Names of MasterAudio buses currently stopped; they are saved between sentinel lines and
	/// stopped again on load.
	/// </summary>
	[HideInInspector]
	public List<string> stoppedBusses = new List<string>();

	/// <summary>
	/// Writes one value per line in the fixed order Load reads back: marker flags, research type,
	/// carryable, two flags per research, storage id or none, ambiance, both camera presets,
	/// objective, playlist, then stopped buses between sentinels. The marker and research lists
	/// must have the same length and order at load time.
	/// </summary>
	public void Save(StringBuilder in_stringBuilder)
	{
		foreach(ProgressionMarker p in progressionMarkers)
		{
			in_stringBuilder.AppendLine(p.done ? "1" : "0");
		}
		
		in_stringBuilder.AppendLine(currentResearchType.ToString());
		
		in_stringBuilder.AppendLine(currentAllowedCarryable.ToString());
		
		foreach(Research r in research)
		{
			in_stringBuilder.AppendLine(r.hidden ? "1" : "0");
			in_stringBuilder.AppendLine(r.researched ? "1" : "0");
		}
		
		if(storageArea == null)
		{
			in_stringBuilder.AppendLine("none");
		}
		else
		{
			in_stringBuilder.AppendLine(storageArea.GetComponent<SavegameUniqueId>().stringId);
		}
		
		in_stringBuilder.AppendLine(lastAmbianceStarted.ToString());
		
		in_stringBuilder.AppendLine(followCamera.currentDefaultPreset.presetName.Trim());
		in_stringBuilder.AppendLine(followCamera.currentPreset.presetName.Trim());
		in_stringBuilder.AppendLine(MainMenuManager.instance.GetPanel<GamePanel>().currentObjective);
		in_stringBuilder.AppendLine(currentPlaylist);
		
		in_stringBuilder.AppendLine("StoppedBussesStart");
		foreach(string s in stoppedBusses)
		{
			in_stringBuilder.AppendLine(s);
		}
		in_stringBuilder.AppendLine("StoppedBussesEnd");
	}
	
	/// <summary>
	/// Reads lines in exactly Save's order. Enum lines fall back: anything but PreCrisis means
	/// PostCrisis, anything but Potato means Peels, and anything but Village means Coast.
	/// </summary>
	public void Load(StringReader in_reader)
	{
		foreach(ProgressionMarker p in progressionMarkers)
		{
			p.done = in_reader.ReadLine() == "1";
		}
		
		if(in_reader.ReadLine() == Research.ResearchType.PreCrisis.ToString())
		{
			currentResearchType = Research.ResearchType.PreCrisis;
		}
		else
		{
			currentResearchType = Research.ResearchType.PostCrisis;
		}

		if(in_reader.ReadLine() == CarryableType.Potato.ToString())
		{
			currentAllowedCarryable = CarryableType.Potato;
		}
		else
		{
			currentAllowedCarryable = CarryableType.Peels;
		}

		foreach(Research r in research)
		{
			r.hidden = in_reader.ReadLine() == "1";
			r.researched = in_reader.ReadLine() == "1";
		}
		
		string storageId = in_reader.ReadLine();
		if(storageId == "none")
		{
			SetCurrentStorage(null);
		}
		else
		{
			// Finds the storage whose SavegameUniqueId matches. If none matches, Find gives null,
			// which clears the storage and cancels villager tasks.
			SetCurrentStorage(GetComponent<SaveGameManager>().storages.Find(delegate(StorageArea p){return p.GetComponent<SavegameUniqueId>().stringId == storageId;}));
		}
		
		if(in_reader.ReadLine() == Ambiances.Village.ToString())
		{
			lastAmbianceStarted = Ambiances.Village;
		}
		else
		{
			lastAmbianceStarted = Ambiances.Coast;
		}
		
		followCamera.SetDefaultPreset(in_reader.ReadLine());
		followCamera.SetCameraPreset(in_reader.ReadLine());
		followCamera.ForceCompleteTransition();
		// An empty objective line leaves the objective text unchanged.
		string objective = in_reader.ReadLine().Trim();
		if(!string.IsNullOrEmpty(objective))
		{
			MainMenuManager.instance.GetPanel<GamePanel>().ShowObjectiveText(objective);
		}
		
		currentPlaylist = in_reader.ReadLine().Trim();
		MasterAudio.FadePlaylistToVolume(1.0f,0.0f);
		MasterAudio.StartPlaylist(currentPlaylist);
		
		in_reader.ReadLine();//StoppedBussesStart
		// Reuses objective as the line variable: each name before StoppedBussesEnd is a bus that
		// gets stopped and appended to stoppedBusses.
		objective = in_reader.ReadLine().Trim();
		while(objective != "StoppedBussesEnd")//stopped busses
		{
			MasterAudio.StopBus(objective);
			stoppedBusses.Add(objective);
			
			objective = in_reader.ReadLine().Trim();
		}
	}
}
