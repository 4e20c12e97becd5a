// Audio, analytics, animation events, VFX groups, emotions and conversation polish, run in the Player's levels.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using JaltaVan;
using Player;
using Xunit;

/// <summary>
/// Each test builds its extra objects through Play, which stores the builder in Levels.ExtendMain
/// before StartToGame, and then drives frames with Wait and Program.Command; Game and Inno are read
/// from Levels on every access, so they always give the instances of the level now running.
/// </summary>
public class AudioFxTests : GameTest
{
	static GameManager Game { get { return Levels.Game; } }
	static Innovator Inno { get { return Levels.Innovator; } }

	static void Play(Action<Transform> in_build)
	{
		Levels.ExtendMain = root => in_build(root.transform);
		StartToGame();
	}

	/// <summary>
	/// Counts exact log lines, so a sound played twice counts 2, and a name that only begins
	/// another name does not match; the count covers every entry in Engine.Log, not just those
	/// since the last check.
	/// </summary>
	static int Heard(string in_sound) { return Engine.Log.Count(l => l == "[MasterAudio] PlaySound " + in_sound); }

	/// <summary>
	/// The assertions after a walk assume the character has arrived within in_seconds.
	/// </summary>
	static void Walk(Vector3 in_to, float in_seconds = 1.5f)
	{
		Inno.MoveTo(in_to);
		Wait(in_seconds);
	}

	/// <summary>
	/// A trigger box 1 wide along X, 2 high and 4 deep: with an unrotated, unscaled root, a box at
	/// X 3 spans X 2.5 to 3.5, so a walk along X to 3 ends inside it and a walk on to 6 leaves it.
	/// </summary>
	static BoxCollider Zone(string in_name, Transform in_root, Vector3 in_pos)
	{
		BoxCollider box = Levels.Child<BoxCollider>(in_name, in_root, in_pos);
		box.isTrigger = true;
		box.size = new Vector3(1f, 2f, 4f);
		return box;
	}

	/// <summary>A ParticleGroupHandler on the character: groups of two emitters (durations 1 and 2) made under the bone.</summary>
	static void Fx(Character in_c, string in_bone, params string[] in_groups)
	{
		ParticleGroupHandler handler = in_c.gameObject.AddComponent<ParticleGroupHandler>();
		foreach (string name in in_groups)
		{
			GameObject emitter = new GameObject(name);
			emitter.AddComponent<ParticleSystem>().duration = 1f;
			Levels.Child<ParticleSystem>("Glow", emitter.transform).duration = 2f;
			// Only a group named Puff stops its emission by itself; each prefab has an emitter on
			// its root and one on its Glow child, which is why Emitters finds two per group.
			VFXAttachmentGroup group = new VFXAttachmentGroup { VFXGroupName = name, autoStopEmission = name == "Puff" };
			group.vfx.Add(new VFXAttachment { emitterPrefab = Levels.Prefab(emitter), parentName = in_bone, localOffset = Vector3.up });
			handler.vfxGroups.Add(group);
		}
	}

	static ParticleSystem[] Emitters(Character in_c, string in_bone)
	{
		// Finds the bone at any depth under the character, then every ParticleSystem on it or
		// below, which includes the instances a group has made there.
		return Solvino.Util.FindChildRecursive(in_c.transform, in_bone).GetComponentsInChildren<ParticleSystem>();
	}

	/// <summary>A face (a "Character_Face" material beside another) and the emotions Normal, Joy, Sad at X offsets 0, 0.25, 0.5.</summary>
	static Material Face(Character in_c)
	{
		Material face = new Material(Shader.Find("Character_Face"));
		Levels.Child<SkinnedMeshRenderer>("Body", in_c.GetComponentInChildren<Animator>().transform).sharedMaterials = new[] { new Material(Shader.Find("Diffuse")), face };
		// Each offset uses the count taken before its Add, so Normal, Joy and Sad get X 0, 0.25
		// and 0.5 when the list starts empty; entries already on the character would shift them.
		foreach (string emotion in new[] { "Normal", "Joy", "Sad" })
			in_c.availableEmotions.Add(new Character.EmotionOffsets { emotion = emotion, textureOffset = new Vector2(in_c.availableEmotions.Count * 0.25f, 0.5f) });
		return face;
	}

	static Vector2 Offsets(Character in_c)
	{
		// Reads the second of the renderer's materials, where Face put the face; the emotion test
		// expects these values to differ from those of the shared face material.
		Material face = in_c.GetComponentInChildren<SkinnedMeshRenderer>().materials[1];
		return new Vector2(face.GetFloat("_OffsetX"), face.GetFloat("_OffsetY"));
	}

	[Fact]
	public void GameStartPlaysTheDefaultPlaylistAndAnalyticsRunsOncePerRun()
	{
		// A new run: the once-per-run flags and the analytics queue are static.
		foreach (string flag in new[] { "GASessionStarted", "firstActionDone" })
			typeof(GameManager).GetField(flag, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		((System.Collections.IList)typeof(GoogleAnalyticsV3).GetField("hits", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
		// Frames then run until the GameManager exists and has queued its first hit, so the later
		// waits count from that hit.
		Application.LoadLevel(0);
		while (Game == null || Game.googleAnalyticsGlobal.QueuedHits.Count == 0) Program.Frames(1);
		Func<string> hits = () => string.Join("|", Game.googleAnalyticsGlobal.QueuedHits);
		Assert.Equal("session start", hits());
		// The screen hit is expected to arrive between 0.4 and 0.6 s after the session hit, not
		// together with it.
		Wait(0.4f);
		Assert.Equal("session start", hits());
		Wait(0.2f);
		Assert.Equal("session start|screen screen=/interactif/jaimelespatates/ cd1=Anonymous cd2=en cd3=jaimelespatates", hits());
		Assert.Equal("Act_03_Waiting", MasterAudio.CurrentPlaylistName);
		Assert.Equal("Act_03_Waiting", Game.currentPlaylist);

		Wait(8f);
		Program.Command("press OptionsButton");
		Program.Command("press CloseButton");
		Program.Command("press LinksButton");
		// Together the three presses add a single hit, the user_begin event, which becomes the
		// third.
		Assert.Equal(3, Game.googleAnalyticsGlobal.QueuedHits.Count);
		Assert.Equal("event category=Production interactive action=/interactif/jaimelespatates/user_begin value=0 cd2=en cd3=jaimelespatates", hits().Split('|')[2]);

		// A level reload (as clearing the save does) starts the playlist again at full volume, but no new session;
		// the queued hits are kept.
		MasterAudio.StartPlaylist("Act_04_Monster");
		// Starting another playlist and fading it to 0 at once lets the assertions below show that
		// the reload both switches back to Act_03_Waiting and restores full volume.
		MasterAudio.FadePlaylistToVolume(0f, 0f);
		Application.LoadLevel(0);
		Wait(8f);
		Assert.Equal("Act_03_Waiting", MasterAudio.CurrentPlaylistName);
		Assert.Equal(1f, MasterAudio.PlaylistVolume);
		Program.Command("press OptionsButton");
		// Still 3 after the reload and another press: neither a second session hit nor a second
		// user_begin is queued.
		Assert.Equal(3, Game.googleAnalyticsGlobal.QueuedHits.Count);

		// Back on the main menu quits: the session ends and the hits of both games are sent.
		Program.Command("press CloseButton");
		Program.Command("key Escape");
		Assert.True(Engine.QuitRequested);
		// Five hits are sent (session start, screen, user_begin, session end, then the Game End
		// event), so the log lines after the dispatch line hold them at offsets 1 to 5.
		int sent = Engine.Log.IndexOf("[Analytics] dispatch 5 hit(s)");
		Assert.True(sent >= 0);
		Assert.Equal("[Analytics] hit session start", Engine.Log[sent + 1]);
		Assert.Equal("[Analytics] hit session end", Engine.Log[sent + 4]);
		Assert.Equal("[Analytics] hit event category=Google Analytics action=Auto Instrumentation label=Game End value=0", Engine.Log[sent + 5]);
	}

	[Fact]
	public void WalkingThroughTriggersPlaysTheSoundStopsTheBusAndPicksTheAmbianceTheDreamFades()
	{
		Transform fountain = null;
		USSequencer dream = null;
		Play(root =>
		{
			AudioTrigger sound = Zone("FountainTrigger", root, new Vector3(3f, 0f, 0f)).gameObject.AddComponent<AudioTrigger>();
			fountain = Levels.Child("Fountain", root, new Vector3(3f, 0f, 5f)).transform;
			sound.targetTransform = fountain;
			sound.soundName = "Fountain_Loop";
			sound.busName = "Fountain_Bus";
			World.Villager("Fisher", new Vector3(3f, 0f, 1f)).alwaysSkeptic = true;
			Zone("CoastTrigger", root, new Vector3(6f, 0f, 0f)).gameObject.AddComponent<AmbianceTracker>().ambiance = Ambiances.Coast;
			dream = World.Sequence("Dream", 3f);
			Levels.Event<USToggleDreamSequence>(dream.transform, 0f, 1f);
		});
		// Nothing plays before the walk; entering the zone at X 3 starts Fountain_Loop, which
		// follows the fountain transform and not the trigger.
		Assert.DoesNotContain(MasterAudio.PlayingSounds, s => s.name == "Fountain_Loop");
		Walk(new Vector3(3f, 0f, 0f));
		Assert.Same(fountain, MasterAudio.PlayingSounds.Single(s => s.name == "Fountain_Loop").follow);
		Assert.Empty(MasterAudio.StoppedBuses);
		// The ambiance stays Village until the character reaches the coast zone.
		Assert.Equal(Ambiances.Village, Game.lastAmbianceStarted);

		Walk(new Vector3(6f, 0f, 0f));
		// After the walk on to X 6 the fountain bus is the only one stopped, and the coast
		// ambiance has started.
		Assert.Equal(new[] { "Fountain_Bus" }, MasterAudio.StoppedBuses);
		Assert.Equal(Ambiances.Coast, Game.lastAmbianceStarted);
		dream.Play();
		// By 2.5 s after Play the dream is expected to have faded the Coast ambiance bus out and
		// brought the Village one back to full volume.
		Wait(2.5f);
		Assert.Equal(0f, MasterAudio.GetBusVolume("Coast_Amb_Bus"));
		Assert.Equal(1f, MasterAudio.GetBusVolume("Village_Amb_Bus"));
	}

	[Fact]
	public void OptionVolumesReachTheMixerAndStayForTheNextRun()
	{
		StartToMainMenu();
		Program.Command("press OptionsButton");
		Program.Command("slide MusicSlider 0.5");
		Program.Command("slide SFXSlider 0.37");
		Program.Command("press CloseButton");
		for (int run = 0; run < 2; ++run)
		{
			// The expected mixer values are what the game makes from the slider settings 0.5 and
			// 0.37, compared to 4 decimals; the loop checks them in this run and again after
			// Engine.Reset and re-registering the levels, so they must outlive the reset.
			Assert.Equal(0.114f, MasterAudio.PlaylistMasterVolume, 4);
			Assert.Equal(0.3f, MasterAudio.MasterVolumeLevel, 4);
			Engine.Reset();
			Levels.RegisterAll();
			StartToMainMenu();
		}
	}

	[Fact]
	public void AnimationEventsPlaySoundsOnlyOnceAllowedAndDrivePlaylistsFadesVfxAndThePickup()
	{
		SingleWaste[] potatoes = new SingleWaste[2];
		Play(root =>
		{
			RuntimeAnimatorController c = Levels.InnovatorController;
			c.AddEvent("ChipTake", 0.1f, "PlaySound", "Pick_Up_Object");
			c.AddEvent("ChipTake", 0.1f, "PlaySound3D", "Drop_Object");
			c.AddEvent("ChipTake", 0.1f, "PlayVFX", "Sparkles");
			c.AddEvent("ChipTake", 0.4f, "StopVFX", "Sparkles");
			c.AddEvent("ChipTake", 0.4f, "StartPlaylist", "Act_04_Harvest");
			c.AddEvent("ChipTake", 0.4f, "FadeAllPlaylistsToVolume", null, 2f);
			c.AddEvent("ChipTake", 0.4f, "FadeSoundGroupToVolume", "Birds_Loop");
			Fx(Inno, "Bip001 Spine2", "Sparkles");
			for (int i = 0; i < 2; ++i) potatoes[i] = World.SingleWaste("Potato" + i, new Vector3(2f + 2f * i, 0f, 0f), CarryableType.Potato);
		});
		// As while "main" is still loading.
		Game.canPlayAnimEventSounds = false;
		// Only 1 s is given, so the pickup's events at 0.1 and 0.4 have run but the 2-second
		// playlist fade is still under way, which is why the volume is checked against a range
		// below.
		Walk(potatoes[0].transform.position, 1f);
		Assert.Equal(potatoes[0].gameObject, Inno.carriedObject);
		// With the flag off, the animation-event sounds Pick_Up_Object and Drop_Object stay
		// silent, while the pickup's own potato sounds still play, the second one delayed by 0.2
		// s.
		Assert.Equal(1, Heard("Pick_Up_Potato_01"));
		Assert.Equal(0.2f, MasterAudio.PlayingSounds.Single(s => s.name == "Pick_Up_Potato_02").delay);
		Assert.Equal(0, Heard("Pick_Up_Object"));
		Assert.DoesNotContain(MasterAudio.PlayingSounds, s => s.name == "Drop_Object");
		Assert.Equal("Act_04_Harvest", MasterAudio.CurrentPlaylistName);
		Assert.Equal("Act_04_Harvest", Game.currentPlaylist);
		Assert.InRange(MasterAudio.PlaylistVolume, 0.5f, 0.95f);
		Assert.Equal(0f, MasterAudio.GetGroupVolume("Birds_Loop"));
		// StopVFX at 0.4 has turned emission off on both Sparkles emitters that PlayVFX made at
		// 0.1.
		ParticleSystem[] fx = Emitters(Inno, "Bip001 Spine2");
		Assert.Equal(2, fx.Length);
		Assert.All(fx, p => Assert.False(p.enableEmission));

		Game.canPlayAnimEventSounds = true;
		Walk(potatoes[1].transform.position, 1f);
		// Counts add up over the run: the second pickup brings Pick_Up_Potato_01 to two,
		// Pick_Up_Object now plays once, and Drop_Object follows the object named Model.
		Assert.Equal(2, Heard("Pick_Up_Potato_01"));
		Assert.Equal(1, Heard("Pick_Up_Object"));
		Assert.Equal("Model", MasterAudio.PlayingSounds.Single(s => s.name == "Drop_Object").follow.name);
		// The second potato joins the carried one, giving a quantity of 2.
		Assert.Equal(2, Inno.carriedObject.GetComponent<SingleWaste>().quantity);
	}

	[Fact]
	public void VfxGroupsAreMadeUnderTheirBoneOnFirstUseThenSwitchedAndAutoStopped()
	{
		Play(root => Fx(Inno, "Bip001 Spine2", "Sparkles", "Puff"));
		// Sets the group and the play or stop flag, then Wait(0) lets frames run so the character
		// acts on it before the next assertion.
		Action<string, bool> toggle = (group, on) =>
		{
			Inno.fxGroupName = group;
			if (on) Inno.playFX = true; else Inno.stopFX = true;
			Wait(0f);
		};
		// Groups are made only on first use, so nothing is under the bone yet.
		Assert.Empty(Emitters(Inno, "Bip001 Spine2"));
		toggle("Sparkles", true);
		ParticleSystem[] sparkles = Emitters(Inno, "Bip001 Spine2");
		Assert.Equal(2, sparkles.Length);
		Assert.All(sparkles, p => Assert.True(p.isPlaying && p.enableEmission && p.gameObject.layer == LayerMask.NameToLayer("WorldOnTop") && p.transform.localPosition == Vector3.up));
		toggle("Sparkles", false);
		Assert.All(sparkles, p => Assert.False(p.enableEmission));
		toggle("Sparkles", true);
		// Turning the group on again reuses the same emitters instead of making new ones.
		Assert.Equal(sparkles, Emitters(Inno, "Bip001 Spine2"));
		Assert.All(sparkles, p => Assert.True(p.enableEmission));

		toggle("Puff", true);
		ParticleSystem[] puff = Emitters(Inno, "Bip001 Spine2").Except(sparkles).ToArray();
		Assert.Equal(2, puff.Length);
		// Puff is expected to stop by itself between 1.8 and 2.1 s, around the 2-second duration
		// of its Glow emitter, while Sparkles keeps emitting.
		Wait(1.8f);
		Assert.All(puff, p => Assert.True(p.enableEmission));
		Wait(0.3f);
		Assert.All(puff, p => Assert.False(p.enableEmission));
		Assert.All(sparkles, p => Assert.True(p.enableEmission));
	}

	/// <summary>
	/// Set by Mayor; xUnit makes a new instance for each test, so one test's face never carries
	/// over into another.
	/// </summary>
	Material face;

	Villager Mayor()
	{
		// Placed at Z 12 and always skeptical; Face gives it the Normal, Joy and Sad offsets.
		Villager mayor = World.Villager("Mayor", new Vector3(0f, 0f, 12f));
		mayor.alwaysSkeptic = true;
		face = Face(mayor);
		return mayor;
	}

	[Fact]
	public void EmotionsSetTheFaceOffsetsOfThatCharacterOnlyAndAnUnknownOneWarnsOnce()
	{
		Villager mayor = null;
		Play(root => mayor = Mayor());
		// Before any change the face shows Normal, at X 0 and Y 0.5.
		Assert.Equal(new Vector2(0f, 0.5f), Offsets(mayor));
		mayor.wantedEmotion = "Joy";
		Wait(0f);
		Assert.Equal(new Vector2(0.25f, 0.5f), Offsets(mayor));
		// Only the mayor's own material instance changes; the shared face material keeps _OffsetY
		// 0.
		Assert.Equal(0f, face.GetFloat("_OffsetY"));
		// An unknown emotion leaves the face as it was, puts wantedEmotion back to Joy, and is
		// warned about only once, although 0.2 s of frames run.
		mayor.wantedEmotion = "Angry";
		Wait(0.2f);
		Assert.Equal(new Vector2(0.25f, 0.5f), Offsets(mayor));
		Assert.Equal("Joy", mayor.wantedEmotion);
		Assert.Single(Engine.Log, l => l == "[Warning] Emotion [Angry] is not available for Mayor");
	}

	[Fact]
	public void ConversationPolishSetsTheSpeakersAnimationEmotionFxAndSoundAndUndoesThem()
	{
		Villager mayor = null;
		USSequencer talk = null;
		Play(root =>
		{
			mayor = Mayor();
			Levels.Child("Head", mayor.meshParent);
			Fx(mayor, "Head", "Sparkles");
			// Shortened prompt delays, so the 0.2 s waits before each press exceed them.
			Game.buttonPromptShortDelay = Game.buttonPromptLongDelay = 0.1f;
			talk = World.Sequence("Talk", 2f);
			// Two bubbles: the one at 0 pauses for user input, and the one at 0.1 is timed.
			foreach (float at in new[] { 0f, 0.1f })
			{
				USShowSpeechBubble say = Levels.Event<USShowSpeechBubble>(talk.transform, at, at == 0f ? -1f : 0.5f);
				say.villagerName = "Mayor";
				say.speechText = "Speech_Mayor_01";
				say.pauseForUserInput = at == 0f;
			}
		});
		Animator anim = mayor.GetComponentInChildren<Animator>();
		// Names the Mayor's layer-0 state: Joy for ChipJoy, Idle for Idle, otherwise "?".
		Func<string> state = () => anim.GetCurrentAnimatorStateInfo(0).IsName("ChipJoy") ? "Joy" : anim.GetCurrentAnimatorStateInfo(0).IsName("Idle") ? "Idle" : "?";
		talk.Play();
		Wait(0.2f);
		// Speech_Mayor_01 is expected to bring Joy to both the animation and the face, but no
		// Sparkles yet.
		Assert.Equal("Joy", state());
		Assert.Equal(0.25f, Offsets(mayor).x);
		Assert.Empty(Emitters(mayor, "Head"));
		// Speech_Mayor_02: a normal face, the Sparkles and a voice.
		Program.Command("press FullscreenInput");
		Assert.Equal(0f, Offsets(mayor).x);
		Assert.Equal(1, Heard("Happy_Voice_Gift"));
		Assert.All(Emitters(mayor, "Head"), p => Assert.True(p.enableEmission));
		// Speech_Mayor_03 has no polish: the Sparkles stop.
		Wait(0.2f);
		Program.Command("press FullscreenInput");
		Assert.Equal(2, Emitters(mayor, "Head").Length);
		Assert.All(Emitters(mayor, "Head"), p => Assert.False(p.enableEmission));
		Wait(0.2f);
		Program.Command("press FullscreenInput");
		// The timed bubble's Joy is undone at its end, before the animation would end by itself.
		Wait(0.3f);
		// The sequence is still playing, so the reset to Idle that follows comes from the timed
		// bubble ending, not from the sequence.
		Assert.True(talk.IsPlaying);
		Assert.Equal("Joy", state());
		Assert.Equal(0.25f, Offsets(mayor).x);
		Wait(0.4f);
		Assert.Equal("Idle", state());
		Assert.Equal(0f, Offsets(mayor).x);
	}
}
