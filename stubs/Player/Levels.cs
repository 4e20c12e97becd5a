// The start's levels, built in code. They stand in for the scenes (loader, "menu", "main") and hold only
// what the start needs; they are not game content. Prefabs are GameObject trees kept out of the scene with
// Engine.MarkPrefab; their buttons, sliders and tweens are wired with EventDelegates as the prefabs would be.
using System;
using System.Collections.Generic;
using UnityEngine;
using JaltaVan;

namespace Player
{
	public static class Levels
	{
		public const float FrameTime = 1f / 30f;
		public static readonly string[] Languages = { "English", "Français", "Québécois", "Português", "Deutsch", "Italiano" };

		// The objects of the last build of each level (a level built again replaces them).
		public static LoadStartingScenes Loader;
		public static MainMenuManager MenuManager;
		public static GameManager Game;
		public static Innovator Innovator;
		public static Camera MainCamera;
		public static GameObject GameplayRoot;
		public static USSequencer StartingSequence;
		public static RuntimeAnimatorController InnovatorController;

		/// <summary>Runs at the end of every "main" build with GameplayRoot: objects made here belong to "main".
		/// Tests set it to add their own objects (and clear it afterwards).</summary>
		public static Action<GameObject> ExtendMain;

		public static void RegisterAll()
		{
			Engine.RegisterLevel(0, "start", BuildStart);
			Engine.RegisterLevel(1, "menu", BuildMenu);
			Engine.RegisterLevel(2, "main", BuildMain);
		}

		// ---------------------------------------------------------------- small builders

		public static GameObject Child(string name, Transform parent, Vector3 localPos = default(Vector3))
		{
			GameObject go = new GameObject(name);
			if (parent != null) go.transform.parent = parent;
			go.transform.localPosition = localPos;
			return go;
		}

		public static T Child<T>(string name, Transform parent, Vector3 localPos = default(Vector3)) where T : Component
		{
			return Child(name, parent, localPos).AddComponent<T>();
		}

		public static UILabel Label(string name, Transform parent, string text = "", string locKey = null)
		{
			UILabel label = Child<UILabel>(name, parent);
			label.text = text;
			if (locKey != null) label.gameObject.AddComponent<UILocalize>().key = locKey;
			return label;
		}

		/// <summary>A sprite with a collider and a UIButton whose onClick calls the handler.</summary>
		public static GameObject Button(string name, Transform parent, EventDelegate.Callback onClick)
		{
			GameObject go = Child(name, parent);
			go.AddComponent<UISprite>();
			go.AddComponent<BoxCollider>();
			EventDelegate.Add(go.AddComponent<UIButton>().onClick, onClick);
			return go;
		}

		public static GameObject Prefab(GameObject go)
		{
			Engine.MarkPrefab(go);
			return go;
		}

		static T Panel<T>(string name, bool alwaysActive = false) where T : BasePanel
		{
			GameObject go = new GameObject(name);
			go.AddComponent<UIPanel>();
			T panel = go.AddComponent<T>();
			panel.alwaysActive = alwaysActive;
			return panel;
		}

		static T Tween<T>(GameObject go, float duration, EventDelegate.Callback onFinished = null) where T : UITweener
		{
			T tween = go.AddComponent<T>();
			tween.duration = duration;
			tween.enabled = false;
			if (onFinished != null) EventDelegate.Add(tween.onFinished, onFinished);
			return tween;
		}

		// ---------------------------------------------------------------- level 0: the loader

		static void BuildStart()
		{
			GameObject loader = new GameObject("Loader");
			Loader = loader.AddComponent<LoadStartingScenes>();
			Loader.startupImage = Child<UITexture>("StartupImage", loader.transform).gameObject;
		}

		// ---------------------------------------------------------------- level 1: "menu"

		static void BuildMenu()
		{
			GameObject root = new GameObject("MenuManager");
			root.transform.position = new Vector3(0f, -1000f, 0f); // the UI lies away from the world: world rays must not hit its colliders
			Transform panels = Child("Panels", root.transform).transform;
			GameObject bubbles = Child("SpeechBubbles", root.transform);

			var prefabs = new List<GameObject>();
			Action<BasePanel> add = p => prefabs.Add(Prefab(p.gameObject));

			LogosSplashPanel splash = Panel<LogosSplashPanel>("LogosSplashPanel");
			Child<UITexture>("Logos", splash.transform);
			add(splash);
			add(BuildMainMenuPanel());
			add(BuildOptionsPanel());
			ConfirmationPanel confirm = Panel<ConfirmationPanel>("ConfirmationPanel");
			Label("Question", confirm.transform, "?");
			Button("AcceptButton", confirm.transform, confirm.OnAcceptButton);
			Button("CancelButton", confirm.transform, confirm.OnCancelButton);
			add(confirm);
			LinksPanel links = Panel<LinksPanel>("LinksPanel");
			Button("AboutButton", links.transform, links.OnAboutButton);
			Button("BiosButton", links.transform, links.OnBiosButton);
			Button("WebpageButton", links.transform, links.OnWebpageButton);
			links.closeButton = Button("CloseButton", links.transform, links.OnCloseButton);
			add(links);

			// The About chain (menu: from Privodor on; credits: from Chips on, ending with CreditsPanel).
			var labelPrefabs = new GameObject[7];
			for (int i = 0; i < 7; ++i)
			{
				UILabel line = Child<UILabel>("CreditsLine" + i, null);
				line.pivot = UIWidget.Pivot.Top;
				labelPrefabs[i] = Prefab(line.gameObject);
			}
			var chain = new List<AboutPanel>
			{
				Panel<AboutPanelPrivodor>("AboutPanelPrivodor"), Panel<AboutPanelChips>("AboutPanelChips"),
				Panel<AboutPanelMayor>("AboutPanelMayor"), Panel<AboutPanelMentor>("AboutPanelMentor"),
				Panel<AboutPanelPatenteux>("AboutPanelPatenteux"), Panel<AboutPanelPelure>("AboutPanelPelure"),
				Panel<AboutPanelZonePatenteux>("AboutPanelZonePatenteux"), Panel<AboutPanelZoneBeach>("AboutPanelZoneBeach"),
				CreditsLike<CreditsPanel>("CreditsPanel", "Credits", labelPrefabs),
			};
			for (int i = 0; i < chain.Count; ++i)
			{
				AboutPanel about = chain[i];
				about.background = Child<UISprite>("Background", about.transform);
				Label("Text", about.transform, about.name);
				about.previousButton = Button("PreviousButton", about.transform, about.OnPreviousPanel);
				about.nextButton = Button("NextButton", about.transform, about.OnNextPanel);
				about.closeButton = Button("CloseButton", about.transform, about.OnCloseButton);
				about.previousPanel = i > 0 ? chain[i - 1] : null;
				about.nextPanel = i + 1 < chain.Count ? chain[i + 1] : null;
				if (about.previousPanel == null) about.previousButton.SetActive(false);
				if (about.nextPanel == null) about.nextButton.SetActive(false);
			}
			BiosPanel bios = CreditsLike<BiosPanel>("BiosPanel", "Bios", labelPrefabs);
			bios.background = Child<UISprite>("Background", bios.transform);
			bios.closeButton = Button("CloseButton", bios.transform, bios.OnCloseButton);
			foreach (AboutPanel about in chain) add(about);
			add(bios);
			add(BuildResearchPanel());
			add(BuildGamePanel());

			MenuManager = root.AddComponent<MainMenuManager>();
			MenuManager.panelsParent = panels;
			MenuManager.speechBubblesParent = bubbles;
			MenuManager.languages = new List<string>(Languages);
			MenuManager.panelPrefabsToInstantiate = prefabs;
			MenuManager.firstPanelPrefab = splash.gameObject;
		}

		static MainMenuPanel BuildMainMenuPanel()
		{
			MainMenuPanel menu = Panel<MainMenuPanel>("MainMenuPanel");
			menu.background = Child<UITexture>("Background", menu.transform);
			menu.namesPanel = Child<UIPanel>("Names", menu.transform);
			Label("NamesLabel", menu.namesPanel.transform, "Names");
			menu.buttonsPanel = Child<UIPanel>("Buttons", menu.transform);
			Transform buttons = menu.buttonsPanel.transform;
			GameObject play = Button("PlayButton", buttons, menu.OnPlayButton);
			menu.playButtonLabel = Label("PlayLabel", play.transform);
			menu.optionsButton = Button("OptionsButton", buttons, menu.OnOptionsButton);
			menu.linksButton = Button("LinksButton", buttons, menu.OnLinksButton);
			return menu;
		}

		static OptionsPanel BuildOptionsPanel()
		{
			OptionsPanel options = Panel<OptionsPanel>("OptionsPanel");
			Transform t = options.transform;
			options.musicVolumeSlider = Slider("MusicSlider", t, options.OnMusicSliderChange, out options.musicSliderThumb);
			options.sfxVolumeSlider = Slider("SFXSlider", t, options.OnSFXSliderChange, out options.sfxSliderThumb);
			options.musicSlider = options.musicVolumeSlider.gameObject;
			options.sfxSlider = options.sfxVolumeSlider.gameObject;
			options.languageLeft = Button("LanguageLeftButton", t, options.OnLeftLanguageButton);
			options.langagueRight = Button("LanguageRightButton", t, options.OnRightLanguageButton);
			options.clearButton = Button("ClearButton", t, options.OnClearButton);
			options.mainMenuButton = Button("MainMenuButton", t, options.OnMainMenuButton);
			options.closeButton = Button("CloseButton", t, options.OnCloseButton);
			return options;
		}

		static UISlider Slider(string name, Transform parent, EventDelegate.Callback onChange, out GameObject thumb)
		{
			GameObject go = Child(name, parent);
			go.AddComponent<BoxCollider>();
			UISlider slider = go.AddComponent<UISlider>();
			slider.foregroundWidget = Child<UISprite>("Foreground", go.transform);
			thumb = Child(name + "Thumb", go.transform);
			thumb.AddComponent<UISprite>();
			thumb.AddComponent<BoxCollider>();
			EventDelegate.Add(slider.onChange, onChange);
			return slider;
		}

		static T CreditsLike<T>(string name, string textResource, GameObject[] lines) where T : CreditsPanel
		{
			T panel = Panel<T>(name);
			panel.textToLoad = Resources.Load(textResource) as TextAsset;
			UIScrollView view = Child<UIScrollView>("ScrollView", panel.transform);
			UIPanel clip = view.gameObject.AddComponent<UIPanel>();
			clip.clipping = UIPanel.Clipping.SoftClip;
			clip.baseClipRegion = new Vector4(0f, -25f, 400f, 50f); // a window about three lines high, from the text's top down
			panel.textRoot = Child("TextRoot", view.transform);
			GameObject drag = Child("DragArea", panel.transform);
			drag.AddComponent<UISprite>();
			drag.AddComponent<BoxCollider>();
			drag.AddComponent<UIDragScrollView>().scrollView = view;
			panel.biosHeader = lines[0]; panel.biosName = lines[1]; panel.biosTitle = lines[2]; panel.biosBody = lines[3];
			panel.creditsHeader = lines[4]; panel.creditsTitle = lines[5]; panel.creditsName = lines[6];
			panel.scrollingSpeed = AnimationCurve.Linear(0f, 0f, 1f, 100f);
			panel.biosTitleOffset = panel.creditsTitleOffset = 4; // titles stand a little apart
			Button("WebpageButton", panel.transform, panel.OnWebpageButton);
			return panel;
		}

		static ResearchPanel BuildResearchPanel()
		{
			ResearchPanel research = Panel<ResearchPanel>("ResearchPanel");
			research.researchGrid = Child<UIGrid>("Grid", research.transform);
			research.closeButton = Button("CloseButton", research.transform, research.CloseResearchPanel);

			GameObject item = new GameObject("ResearchItem");
			ResearchItem ri = item.AddComponent<ResearchItem>();
			item.AddComponent<BoxCollider>();
			EventDelegate.Add(item.AddComponent<UIButton>().onClick, ri.OnResearchButton);
			GameObject content = Child("Content", item.transform);
			content.AddComponent<UISprite>();
			content.AddComponent<WidgetAppear>();
			ri.itemIcon = Child<UISprite>("Icon", content.transform);
			ri.nameLabel = Label("Name", content.transform);
			ri.costLabel = Label("Cost", content.transform);
			ri.costTypeSprite = Child<UISprite>("CostType", content.transform);
			research.researchItemPrefab = Prefab(item);
			return research;
		}

		static GamePanel BuildGamePanel()
		{
			GamePanel game = Panel<GamePanel>("GamePanel", true);
			Transform t = game.transform;
			game.newResearchLabel = Label("NewResearchLabel", t);

			game.fullscreenInputHandler = Button("FullscreenInput", t, game.OnFullscreenInputPressed);
			game.fullscreenInputHandler.SetActive(false);

			game.wasteTweenParent = Counter("WasteCounter", t, UpdateLabelWithValue.LabelValueTypes.wasteAvailable);
			game.wasteTypeLabel = Label("WasteTypeLabel", game.wasteTweenParent.transform, "", "UI_Potatoes");
			game.followersTweenParent = Counter("FollowersCounter", t, UpdateLabelWithValue.LabelValueTypes.followers);
			game.upDownTweenParent = Tween<TweenPosition>(Child("UpDown", t), 0.3f);
			game.upDownTweenParent.to = new Vector3(0f, -60f, 0f);

			game.objectiveTweenParent = Tween<TweenPosition>(Child("Objective", t), 0.3f);
			game.objectiveTweenParent.from = new Vector3(0f, 100f, 0f);
			game.objectiveLabel = Label("ObjectiveLabel", game.objectiveTweenParent.transform, "", "");

			game.largeScreenMessage = Label("LargeScreenMessage", t);
			Fade(game.largeScreenMessage.gameObject, game.OnLargeScreenFadeDone);
			game.screenBlocker = Child<UISprite>("ScreenBlocker", t);
			Fade(game.screenBlocker.gameObject, game.OnBlockerFadeDone);

			game.optionsButton = Button("GameOptionsButton", t, game.OnOptionsButton);
			game.stuffToHideForResearch = new List<GameObject>
			{
				game.wasteTweenParent.gameObject, game.followersTweenParent.gameObject, game.objectiveTweenParent.gameObject, game.optionsButton,
			};
			return game;
		}

		static void Fade(GameObject go, EventDelegate.Callback onFinished)
		{
			TweenAlpha fade = Tween<TweenAlpha>(go, 0.5f, onFinished);
			fade.from = 0f;
			fade.to = 1f;
		}

		static TweenPosition Counter(string name, Transform parent, UpdateLabelWithValue.LabelValueTypes type)
		{
			TweenPosition tween = Tween<TweenPosition>(Child(name, parent), 0.3f);
			tween.from = new Vector3(-200f, 0f, 0f);
			tween.transform.localPosition = tween.from; // hidden until there is something to count
			UpdateLabelWithValue value = Child<UpdateLabelWithValue>(name + "Value", tween.transform);
			value.valueType = type;
			value.label = Label(name + "Label", value.transform, "0");
			return tween;
		}

		// ---------------------------------------------------------------- level 2: "main"

		static void BuildMain()
		{
			GameObject managers = new GameObject("GameManager");
			Game = managers.AddComponent<GameManager>();
			managers.AddComponent<SaveGameManager>();
			BuyItemFromMonster buy = managers.AddComponent<BuyItemFromMonster>();
			Game.googleAnalyticsGlobal = managers.AddComponent<GoogleAnalyticsV3>();

			Game.speechBubblePrefab = SpeechBubblePrefab("SpeechBubbleAbove");
			Game.speechBubbleBelowPrefab = SpeechBubblePrefab("SpeechBubbleBelow");
			Game.speechBubbleNumbersPrefab = SpeechBubblePrefab("SpeechBubbleNumbers");
			GameObject tap = new GameObject("TapIndicator");
			TapIndicator ti = tap.AddComponent<TapIndicator>();
			ti.parentObject = Child("Hand", tap.transform);
			ti.parentObject.AddComponent<UISprite>();
			Game.tapIndicatorPrefab = Prefab(tap);
			GameObject mark = new GameObject("ExclamationMark");
			Child<UISprite>("Mark", mark.transform);
			Game.exclamationMarkPrefab = Prefab(mark);
			GameObject spot = new GameObject("Spot");
			Child<MeshRenderer>("SpotMesh", spot.transform);
			Game.spotPrefab = Prefab(spot);
			Game.missingVillagerMaterial = new Material(Shader.Find("Diffuse")) { name = "MissingVillager" };
			Game.availableVillagerMaterial = new Material(Shader.Find("Diffuse")) { name = "AvailableVillager" };
			Game.potatoBitPrefab = WastePrefab("PotatoBit", CarryableType.Potato);
			Game.potatoWitherParticlePrefab = Prefab(new GameObject("WitherParticles", typeof(ParticleSystem)));
			Game.dropObjectPuffPrefab = Prefab(new GameObject("DropPuff", typeof(ParticleSystem)));
			buy.potatoesMesh = Prefab(new GameObject("TossedPotato", typeof(MeshRenderer)));
			buy.peelsMesh = Prefab(new GameObject("TossedPeels", typeof(MeshRenderer)));
			buy.horizontalTossCurve = buy.verticalTossCurve = buy.wonderScaleCurve = buy.smallGoodScaleCurve = buy.goodieScaleCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
			buy.feedMonsterCameraPreset = new CameraPreset { presetName = "FeedMonster" };

			Game.dreamSequenceFadeOutPlane = Child("DreamFadePlane", managers.transform);
			Game.dreamSequenceFadeOutPlane.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Transparent/Diffuse"));

			GameObject cam = new GameObject("Main Camera");
			cam.tag = "MainCamera";
			MainCamera = cam.AddComponent<Camera>();
			MainCamera.orthographic = true;
			MainCamera.orthographicSize = 8f;
			FollowCamera follow = cam.AddComponent<FollowCamera>();
			follow.cameraPresets.Add(new CameraPreset
			{
				presetName = "Default", followPlayer = true, usePositionSmoothing = true, orthoCameraDistance = 8f,
				relativeCameraPos = new Vector3(0f, 17f, -11f), lookAtOffset = Vector3.up,
			});

			GameplayRoot = new GameObject("Gameplay");
			managers.GetComponent<SaveGameManager>().gameplayObjectsRoot = GameplayRoot;
			Innovator = BuildInnovator(GameplayRoot.transform);
			StartingSequence = BuildStartingSequence(GameplayRoot.transform);

			if (ExtendMain != null) ExtendMain(GameplayRoot);
		}

		static GameObject SpeechBubblePrefab(string name)
		{
			GameObject go = new GameObject(name);
			SpeechBubble bubble = go.AddComponent<SpeechBubble>();
			bubble.parentObject = Child("Bubble", go.transform);
			bubble.parentObject.AddComponent<UISprite>();
			bubble.label = Label("Text", bubble.parentObject.transform, "", "");
			bubble.localize = bubble.label.GetComponent<UILocalize>();
			bubble.buttonPromptParent = Child("Prompt", bubble.parentObject.transform);
			bubble.buttonPromptParent.AddComponent<UISprite>();
			return Prefab(go);
		}

		/// <summary>A carryable waste bit (the potato bit prefab; tests may make their own).</summary>
		public static GameObject WastePrefab(string name, CarryableType type)
		{
			GameObject go = new GameObject(name);
			SingleWaste waste = go.AddComponent<SingleWaste>();
			waste.carryableType = type;
			go.AddComponent<SphereCollider>().isTrigger = true;
			Child<MeshRenderer>("Mesh", go.transform);
			return Prefab(go);
		}

		static Innovator BuildInnovator(Transform parent)
		{
			GameObject go = Child("Innovator", parent);
			go.tag = "Player";
			go.AddComponent<SavegameUniqueId>().uniqueId = 1;
			go.AddComponent<Rigidbody>().isKinematic = true;
			SphereCollider body = go.AddComponent<SphereCollider>();
			body.center = new Vector3(0f, 0.5f, 0f);
			go.AddComponent<NavMeshAgent>().speed = 5.5f;
			go.AddComponent<HashIDs>();
			go.AddComponent<PlayerMovement>();

			GameObject model = Child("Model", go.transform);
			InnovatorController = CharacterController();
			model.AddComponent<Animator>().runtimeAnimatorController = InnovatorController;
			Transform spine = Child("Bip001 Spine2", Child("Bip001", model.transform).transform).transform;
			Child("valise", spine);

			Innovator innovator = go.AddComponent<Innovator>();
			innovator.basket = Child("Basket", go.transform);
			foreach (string state in new[] { "Panier_state001", "Panier_state002", "Panier_state003", "Panier_Peel" })
				Child<MeshRenderer>(state, innovator.basket.transform);
			innovator.boneScales.Add(new Character.BoneScale { targetBoneName = "valise", targetScale = Vector3.one });
			innovator.cameraPresetOnFirstMove = "Default";
			return innovator;
		}

		/// <summary>A small character controller: Idle and Locomotion, Pickup -> ChipTake (sends OnPickup) -> Idle,
		/// and the other triggers the characters use, each playing a short state that returns to Idle.</summary>
		public static RuntimeAnimatorController CharacterController()
		{
			// Unity's RuntimeAnimatorController has no AddState, AddTransition or AddEvent, and
			// its states, transitions and animation events are authored in the editor rather than
			// built in code. This controller is put together by this code alone, so it shows
			// nothing about how a real controller for these characters is set up.
			var c = new RuntimeAnimatorController { defaultState = "Idle" };
			c.AddState("Idle", 1f);
			c.AddState("Locomotion", 1f);
			c.AddState("ChipTake", 0.6f);
			c.AddTransition("Any", "ChipTake", "Pickup");
			c.AddEvent("ChipTake", 0.3f, "OnPickup");
			c.AddTransition("ChipTake", "Idle", null);
			c.AddTransition("Any", "Idle", "ReturnToIdle");
			foreach (string trigger in new[] { "FlailArms", "StartThrowing", "Joy" })
			{
				c.AddState("Chip" + trigger, 1f);
				c.AddTransition("Any", "Chip" + trigger, trigger);
				c.AddTransition("Chip" + trigger, "Idle", null);
			}
			return c;
		}

		static USSequencer BuildStartingSequence(Transform parent)
		{
			GameObject go = Child("StartingSequence", parent);
			go.tag = "StartingSequence";
			go.AddComponent<SavegameUniqueId>().uniqueId = 100;
			USSequencer sequence = go.AddComponent<USSequencer>();
			sequence.Duration = 2f;
			UIEvent(go.transform, 0f, USCustomUIControls.CustomUICommands.FadeInIntroBlocker);
			UIEvent(go.transform, 0.1f, USCustomUIControls.CustomUICommands.HideMainMenu);
			UIEvent(go.transform, 0.2f, USCustomUIControls.CustomUICommands.FadeOutIntroBlocker);
			UIEvent(go.transform, 0.3f, USCustomUIControls.CustomUICommands.FadeInGamePanel);
			USSetCurrentObjective objective = Event<USSetCurrentObjective>(go.transform, 0.5f);
			objective.objectiveTextKey = "Objective_GatherPotatoes";
			return sequence;
		}

		/// <summary>A sequencer event on its own child object of the sequence, fired at fireTime (duration < 0: none).</summary>
		public static T Event<T>(Transform sequence, float fireTime, float duration = -1f) where T : USEventBase
		{
			T ev = Child<T>(typeof(T).Name + "@" + fireTime, sequence);
			ev.FireTime = fireTime;
			ev.Duration = duration;
			return ev;
		}

		static void UIEvent(Transform sequence, float fireTime, USCustomUIControls.CustomUICommands command)
		{
			Event<USCustomUIControls>(sequence, fireTime).command = command;
		}
	}
}
