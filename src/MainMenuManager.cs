/*
 * Singleton that owns the menu panels. Awake instantiates every panel prefab under panelsParent,
 * indexes each by concrete class and strips out debug panels. Start picks the localization
 * language, hides every panel not marked alwaysActive and shows the first one. ShowPanel then
 * keeps one current panel and hides the others a frame later, while one popup can be layered above
 * it by raising its UIPanel depths. Other scripts reach it through the lazily resolved instance
 * property.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class MainMenuManager : MonoBehaviour
{
	void Awake()
	{
		// Existing children are cleared first, so only the instances made below live under
		// panelsParent.
		Solvino.Util.RemoveChildren(panelsParent);
		
		foreach(GameObject prefab in panelPrefabsToInstantiate)
		{
			// instantiate and add to panel's parent
			GameObject inst = Instantiate(prefab) as GameObject;
			inst.transform.parent = panelsParent;
			// The prefab's local transform is copied after reparenting, so each panel keeps its
			// authored placement.
			inst.transform.localPosition = prefab.transform.localPosition;
			inst.transform.localRotation = prefab.transform.localRotation;
			inst.transform.localScale = prefab.transform.localScale;
			
			// get and add to dictionary
			BasePanel panel = inst.GetComponent<BasePanel>();
			inst.name = prefab.name;
			
			Type panelType = panel.GetType();
			// The key is the exact runtime type, so each subclass such as AboutPanelMayor has its
			// own entry. A second panel of the same class is logged and left out of the
			// dictionary, but stays in the hierarchy.
			if(panelsPerType.ContainsKey(panelType) == false)
			{
				panelsPerType.Add(panelType, panel);
			}
			else
			{
				Debug.LogError("Multiple panels with the same class are not supported! (" + panelType.ToString() + ")");
			}
			
			// compare prefabs to keep xrefs (firstPanel)
			if(firstPanelPrefab == prefab)
				firstPanel = inst.GetComponent<BasePanel>();
			
			if(debugPrefabs.Contains(prefab))
			{
				debugPanels.Add(panel);
			}
			
			if(panel != null && panel.alwaysActive == true)
			{
				alwaysActivePanels.Add(panel);
			}
		}
		
		foreach(BasePanel debugPanel in debugPanels)
		{
			alwaysActivePanels.Remove(debugPanel);
			// Destroy only takes effect at the end of the frame, so the panel is detached first;
			// otherwise Start, which walks panelsParent's children, could still collect it.
			debugPanel.transform.parent = null;
			Destroy(debugPanel.gameObject);	
		}
	}
	
	#region Global

	public Transform panelsParent;

	[PrefabOnly]
	public GameObject firstPanelPrefab;
	[HideInInspector]
	public BasePanel firstPanel;

	private static MainMenuManager mInst;
	
	[System.NonSerialized]
	[HideInInspector]
	public BasePanel currentPanel;
	[System.NonSerialized]
	[HideInInspector]	
	public BasePanel currentPopupPanel;

	public GameObject speechBubblesParent;
	
	[System.NonSerialized]
	[HideInInspector]
	public bool inMenus = true;
	
	[System.NonSerialized]
	[HideInInspector]
	public bool inCredits;
	
	[System.NonSerialized]
	[HideInInspector]
	public bool mainSceneLoaded;
	
	[System.NonSerialized]
	[HideInInspector]
	public bool optionsOpen;

	[System.NonSerialized]
	[HideInInspector]
	public bool shopOpen;

	public JaltaVan.USSequencer sequenceToStartGame;

	public static MainMenuManager instance
	{
		get
		{
			InitInstance();
			return mInst;
		}
	}
	
	/// <summary>
	/// Looks first for a MainMenuManager already in the scene and otherwise instantiates one from
	/// the Resources prefab; the new instance's Awake runs during Instantiate.
	/// </summary>
	public static void InitInstance()
	{
		if(mInst == null)
		{
			//singleton is not initialised
			mInst = FindObjectOfType( typeof(MainMenuManager) ) as MainMenuManager;
			
			//if there is still nothing after searching, create this game object
			if(mInst == null)
			{
				GameObject resource = Resources.Load("Prefabs/UI/MenuManager") as GameObject;
				GameObject instance = Instantiate(resource) as GameObject;
				instance.name = resource.name;
				mInst = instance.GetComponent<MainMenuManager>();
			}
		}
	}
	
	[System.Serializable]
	public class PrefabToMember
	{
		public GameObject prefab;
	}

	[PrefabOnly]
	public List<GameObject> panelPrefabsToInstantiate = new List<GameObject>();
	
	[PrefabOnly]
	public List<GameObject> debugPrefabs = new List<GameObject>();
	[HideInInspector]
	public List<BasePanel> debugPanels = new List<BasePanel>();
	
	[HideInInspector]
	private Dictionary<System.Type, BasePanel> panelsPerType = new Dictionary<System.Type, BasePanel>();
	
	[HideInInspector]
	public List<BasePanel> alwaysActivePanels = new List<BasePanel>();
	
	/// <summary>
	/// Built in Start from panelsParent's direct children; ShowPanel only hides panels in this
	/// list.
	/// </summary>
	private List<BasePanel> allPanels = new List<BasePanel>();
	
	// Use this for initialization
	void Start () 
	{
		// store all panels in a list
		if(this.panelsParent != null)
		{
			foreach(Transform panel in this.panelsParent)
			{
				BasePanel basePanel = panel.GetComponent<BasePanel>();
				if(basePanel != null)
					allPanels.Add(basePanel);
			}
		}
		
		// The device language is stored so a later change can be spotted; an explicit saved choice
		// only wins while the device setting is unchanged. It is taken by its native name, the form the
		// languages list holds.
		string systemLanguage = Application.systemLanguage.ToString();
		if(nativeLanguageNames.ContainsKey(systemLanguage))
			systemLanguage = nativeLanguageNames[systemLanguage];
		string lastSystemLanguage = PlayerPrefs.GetString("LastSystemLanguage", string.Empty);
		string savedLanguage = PlayerPrefs.GetString("Language", string.Empty);
		
		// system language changed
		if(lastSystemLanguage != systemLanguage)
		{
			PlayerPrefs.SetString("LastSystemLanguage", systemLanguage);
			
			// The device language replaces the saved one when no language is saved, when the saved
			// one is not offered, or when it only matched the old device language. Example: last
			// device English, saved English, device now French gives Français if listed, otherwise
			// languages[0]. A saved Deutsch is left alone.
			if(savedLanguage == string.Empty || languages.Contains(savedLanguage) == false || savedLanguage == lastSystemLanguage)
			{
				bool found = false;
				foreach(string language in languages)
				{
					if(language == systemLanguage)
					{
						found = true;
						Localization.language = language;
						break;
					}
				}
				
				// just use the first language available
				if(found == false)
					Localization.language = languages[0];
			}
		}
		else
		{
			Localization.language = savedLanguage;
		}
		
		PlayerPrefs.Save();
		
		// hide all panels
		foreach(BasePanel panel in allPanels)
		{
			// Each panel is switched on first, so Deactivate runs on an active object before it is
			// turned off.
			panel.gameObject.SetActive(true);
			
			if(panel.alwaysActive == false)
			{
				panel.Deactivate();
				panel.gameObject.SetActive(false);
			}
		}
		
		// Turns dynamic texture loading back on; AboutPanel turns it off before reloading scene 0
		// from credits.
		UIDynamicLoadTexture.allowLoadDynamicTextures = true;

		this.ShowPanel(firstPanel);
	}
	
	/// <summary>
	/// Returns null when no panel of exactly type T is registered, and ShowPanel&lt;T&gt; then
	/// passes that null on, which hides all other panels.
	/// </summary>
	public T GetPanel<T>() where T : BasePanel
	{
		Type panelType = typeof(T);
		if(panelsPerType.ContainsKey(panelType) == true)
		{
			return (T) panelsPerType[ panelType ];
		}
		
		return null;
	}
	
	public BasePanel GetPanel(System.Type in_panelType)
	{
		if(panelsPerType.ContainsKey(in_panelType) == true)
		{
			return panelsPerType[ in_panelType ];
		}
		
		return null;		
	}
	
	public void HidePanel()
	{
		//empty panel
		this.ShowPanel(null);
	}

	public void ShowPanel<T>() where T : BasePanel
	{
		BasePanel basePanel = this.GetPanel<T>();
		
		this.ShowPanel(basePanel);
	}
	
	public void ShowPanel(BasePanel basePanel)
	{
		foreach(BasePanel panel in allPanels)
		{
			// The target and always-active panels are spared. Every other visible panel is hidden
			// a frame later, so the old and new panels overlap for one frame. The coroutine runs
			// on this manager, so switching the panel off does not stop it.
			if(panel.gameObject.activeInHierarchy == true && panel != basePanel && !alwaysActivePanels.Contains(panel))
			{
				StartCoroutine(OneFrameDelayedHide(panel));
			}
		}
		
		this.currentPanel = basePanel;
		
		if(basePanel != null)
		{
			basePanel.gameObject.SetActive(true);
			
			basePanel.Activate();
			
			foreach(UIPanel panel in basePanel.panels)
			{
				if(panel != null)
					panel.Refresh();
			}
		}		
	}
	
	private IEnumerator OneFrameDelayedHide(BasePanel in_panel)
	{
		yield return null;
		
		in_panel.Deactivate();
		in_panel.gameObject.SetActive(false);
	}
	
	public void ShowPanelAsPopup<T>() where T : BasePanel
	{
		BasePanel basePanel = this.GetPanel<T>();
		
		this.ShowAsPopup(basePanel);
	}
	
	private class PanelInfo
	{
		public UIPanel panel;
		public int normalDepth;
	}
	
	private List<PanelInfo> popupPanelsInfo = new List<PanelInfo>();
	
	public int baseDepthForPopup = 100;
	
	/// <summary>
	/// currentPanel is left untouched; the popup draws above it because baseDepthForPopup is added
	/// to each child UIPanel's depth, so with the default 100 a depth of 3 becomes 103. The list is
	/// cleared first, so only the latest popup's original depths are kept.
	/// </summary>
	public void ShowAsPopup(BasePanel in_panel)
	{
		this.currentPopupPanel = in_panel;
		
		if(in_panel != null)
		{
			popupPanelsInfo.Clear();
			UIPanel[] panels = in_panel.GetComponentsInChildren<UIPanel>();
			for(int i = 0; i < panels.Length; ++i)
			{
				PanelInfo pInfo = new PanelInfo();
				pInfo.panel = panels[i];
				pInfo.normalDepth = panels[i].depth;
				
				popupPanelsInfo.Add(pInfo);
				
				panels[i].depth = pInfo.normalDepth + baseDepthForPopup;
			}
			
			in_panel.gameObject.SetActive(true);
			
			in_panel.Activate();
			
			foreach(UIPanel panel in in_panel.panels)
			{
				if(panel != null)
					panel.Refresh();
			}
		}
	}
	
	public void HidePopupPanel()
	{
		if(currentPopupPanel != null)
		{
			// The recorded depths are restored before hiding, so the panel draws at its normal
			// depth if ShowPanel shows it later.
			for(int i = 0; i < popupPanelsInfo.Count; ++i)
			{
				popupPanelsInfo[i].panel.depth = popupPanelsInfo[i].normalDepth;
			}
			
			currentPopupPanel.Deactivate();
			currentPopupPanel.gameObject.SetActive(false);
		}
		
		currentPopupPanel = null;
	}
	
	public void RefreshCurrentPanel()
	{
		if(currentPanel != null)
			this.currentPanel.Refresh();
	}
	
	public void OnMainSceneLoaded()
	{
		mainSceneLoaded = true;
	}
	
	private IEnumerator OneFrameDelayedAction(System.Action afterOneFrameAction)
	{
		yield return null;
		
		afterOneFrameAction();
	}
	
	#endregion
	
	#region OnClicks

	public void OnTwitterButton()
	{
	}
	
	public void OnFacebookButton()
	{
	}
	
	public void OnTumblrButton()
	{
	}

	public void OnWebpageButton()
	{
		// The Français and Québécois languages open a separate webpage, and every other language
		// opens the default one.
		if(Localization.language == "Français" || Localization.language == "Québécois")
			Application.OpenURL("https://fr.studio.example/jaimelespatates");
		else
			Application.OpenURL("https://www.studio.example/ilovepotatoes");
	}
	
	public void UnloadAssetNextFrame(UnityEngine.Object in_objectToUnload)
	{
		StartCoroutine(DoUnloadAsset(in_objectToUnload));
	}
	
	private IEnumerator DoUnloadAsset(UnityEngine.Object in_objectToUnload)
	{
		yield return null;
		
		Resources.UnloadAsset(in_objectToUnload);
	}

	#endregion
	
	#region Debug
	
	/// <summary>
	/// The first entry is the fallback when a changed device language is not listed, so the list
	/// needs at least one entry.
	/// </summary>
	public List<string> languages = new List<string>();
	
	// Native names of the device languages whose English names differ from them.
	private static Dictionary<string, string> nativeLanguageNames = new Dictionary<string, string>() { { "French", "Français" }, { "Portuguese", "Português" }, { "German", "Deutsch" }, { "Italian", "Italiano" } };

	private class DebugString
	{
		public string text;
		public float time;
		public Color color;
	}

	private List<DebugString> debugStrings = new List<DebugString>();

	public void AddDebugString(string in_text)
	{
		this.AddDebugString(in_text, Color.red);
	}
	
	/// <summary>
	/// Both overloads end here and write the text to the Unity log.
	/// </summary>
	public void AddDebugString(string in_text, Color in_color)
	{
		Debug.Log(in_text);
	}
	
	#endregion
}
