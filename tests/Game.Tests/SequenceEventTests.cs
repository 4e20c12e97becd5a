// The cutscene events, each played through a sequence in the main level (those a job test elsewhere plays are tested there), and the sequencer's sample scripts.
using System;
using System.Linq;
using UnityEngine;
using JaltaVan;
using Player;
using Xunit;

/// <summary>
/// Each test registers its own cutscene in the main level through Levels.ExtendMain, brings the
/// game in, then steps time with Wait and checks the game's state at chosen moments. Every time a
/// test waits is therefore counted from the moment seq.Play is called, or from the level load in
/// the sample tests.
/// </summary>
public class SequenceEventTests : GameTest
{
	/// <summary>
	/// Set only inside the ExtendMain callback that Extend installs, so it stays null until the
	/// main level has been built. Ev reads seq.transform, so events can only be created from within
	/// a build callback, after seq is assigned.
	/// </summary>
	USSequencer seq;
	static GameManager Game { get { return Levels.Game; } }
	static Innovator Inno { get { return Levels.Innovator; } }
	/// <summary>
	/// Looked up again on every access, so each read reaches the panel of the current menu
	/// instance.
	/// </summary>
	static GamePanel Panel { get { return MainMenuManager.instance.GetPanel<GamePanel>(); } }

	/// <summary>Puts a cutscene built by `build` (under the gameplay root) in the main level, brings the game in,
	/// lets the starting sequence end, then plays the cutscene for `seconds`.</summary>
	void Play(Action<Transform> build, float seconds)
	{
		// Build must come first because seq is null until the level has been built. It also waits
		// out the starting sequence, so the cutscene's timeline begins from zero while the game
		// already has control.
		Build(build);
		seq.Play();
		Wait(seconds);
	}

	/// <summary>
	/// Used on its own by tests that play the cutscene later themselves or never play it.
	/// </summary>
	void Build(Action<Transform> build)
	{
		Extend(build);
		// The polling loop after this call checks every 0.1 s, so the cutscene never overlaps the
		// level's own opening sequence.
		StartToGame();
		while (Levels.StartingSequence.IsPlaying) Wait(0.1f);
	}

	void Extend(Action<Transform> build)
	{
		// Only registers the callback and runs nothing yet; the code runs when the main level is
		// built, by StartToGame or by Application.LoadLevel in the sample tests. seq is assigned
		// before build runs, so the events that build creates can be placed under the sequencer.
		Levels.ExtendMain = root => { seq = Levels.Child<USSequencer>("Cutscene", root.transform); build(root.transform); };
	}

	T Ev<T>(float fireTime, float duration = -1f) where T : USEventBase
	{
		// fireTime is in timeline seconds. The default duration of -1 is passed on unchanged for
		// events that have no length.
		return Levels.Event<T>(seq.transform, fireTime, duration);
	}

	static GameObject Potato(Vector3 position)
	{
		// A fresh potato bit from the game's prefab, placed at the given position; callers may
		// change its carryable type afterwards.
		GameObject potato = (GameObject)UnityEngine.Object.Instantiate(Game.potatoBitPrefab);
		potato.transform.position = position;
		return potato;
	}

	static string Text(string labelName) { return GameObject.Find(labelName).GetComponent<UILabel>().text; }
	/// <summary>
	/// The sequencer is always named "Cutscene", so this log line shows that the test's timeline
	/// has played to its end.
	/// </summary>
	static bool Finished { get { return Engine.Log.Contains("[Log] [Sequencer] Finished Cutscene"); } }
	/// <summary>
	/// Checks only the base layer (index 0) of the first Animator found under the innovator.
	/// </summary>
	static bool InState(string state) { return Inno.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).IsName(state); }

	/// <summary>
	/// Compares by distance with a strict less-than. It is also used for unit direction vectors,
	/// where the default 0.05 allows about 3 degrees of difference.
	/// </summary>
	static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.05f)
	{
		Assert.True(Vector3.Distance(expected, actual) < tolerance, "expected " + expected + " got " + actual);
	}

	[Fact]
	public void CameraPresetEventsMoveTheCameraAndHoldTheTimelineUntilItArrives()
	{
		// Declared outside the build lambda so the assertions after Play can reach objects that
		// only exist once the level is built.
		Transform well = null, shot = null;
		Play(root =>
		{
			// The preset is added before any event fires, so the lookup by name at time 0 finds
			// it.
			Levels.MainCamera.GetComponent<FollowCamera>().cameraPresets.Add(new CameraPreset
			{
				presetName = "Close", followPlayer = true, relativeCameraPos = new Vector3(0f, 4f, -4f), orthoCameraDistance = 4f,
			});
			USSetCameraPresetByName byName = Ev<USSetCameraPresetByName>(0f);
			byName.presetName = "Close";
			byName.pauseSequenceUntilArrival = true;
			// Placed at (10,0,10), away from the innovator, so the look-at move covers a real
			// distance.
			well = Levels.Child("Well", root, new Vector3(10f, 0f, 10f)).transform;
			USSetCameraPresetLookAt look = Ev<USSetCameraPresetLookAt>(0.1f);
			look.lookAtTarget = well;
			look.relativeCameraPos = new Vector3(0f, 6f, -6f);
			look.transitionDuration = 0.5f;
			look.pauseSequenceUntilArrival = true;
			Camera shotCam = Levels.Child<Camera>("Shot", root, new Vector3(-5f, 9f, 0f));
			// A size of 3 differs from the presets' sizes, so the later check shows that the
			// world-position event copied the camera's size as well as its place.
			shotCam.orthographicSize = 3f;
			shot = shotCam.transform;
			shot.rotation = Quaternion.Euler(40f, 90f, 0f);
			USSetCameraPresetWorldPos world = Ev<USSetCameraPresetWorldPos>(0.5f);
			world.transformToCopy = shot;
			USSetCameraPresetDefault back = Ev<USSetCameraPresetDefault>(1.2f);
			back.instant = true;
			// With instant set, the move to the default preset takes no time even though the event
			// asks to pause until arrival.
			back.pauseSequenceUntilArrival = true;
		}, 0.5f);
		Transform cam = Levels.MainCamera.transform;
		// Half way through the one-second move to "Close": the timeline holds at the event.
		Assert.False(seq.IsPlaying);
		// A running time of exactly 0 shows the timeline stopped at the event's fire time rather
		// than running past it.
		Assert.Equal(0f, seq.RunningTime);
		// This brings the total to 0.5 + 0.6 = 1.1 s, just past the one-second move.
		Wait(0.6f);
		// The camera keeps the preset's offset (0,4,-4) from the innovator because the preset
		// follows the player.
		Near(Inno.transform.position + new Vector3(0f, 4f, -4f), cam.position);
		Assert.Equal(4f, Levels.MainCamera.orthographicSize, 2);
		Wait(0.4f);
		// Moving to look at the well: held at 0.1 s.
		Assert.False(seq.IsPlaying);
		// The timeline resumed after the first move and stopped again at the look-at event's fire
		// time of 0.1 s.
		Assert.Equal(0.1f, seq.RunningTime, 3);
		Wait(0.3f);
		Near(well.position + new Vector3(0f, 6f, -6f), cam.position);
		// Looking at the well means the camera's forward matches the normalized direction from the
		// camera to the well.
		Near((well.position - cam.position).normalized, cam.forward);
		Wait(0.6f);
		// Cut to the shot camera's place, angle and size.
		Near(shot.position, cam.position);
		Near(shot.forward, cam.forward);
		Assert.Equal(3f, Levels.MainCamera.orthographicSize, 2);
		Wait(1f);
		// Back to the default preset at once, and the timeline went on to its end.
		Near(Inno.transform.position + new Vector3(0f, 17f, -11f), cam.position);
		Assert.Equal(8f, Levels.MainCamera.orthographicSize, 2);
		Assert.True(Finished);
	}

	[Fact]
	public void ToggleSuitcaseHidesAndShowsTheSuitcase()
	{
		// The second event leaves enable at its default value, which the test expects to show the
		// suitcase again at 0.5 s.
		Play(root => { Ev<USToggleSuitcase>(0f).enable = false; Ev<USToggleSuitcase>(0.5f); }, 0.3f);
		// Searched by name at any depth under the innovator.
		Transform valise = Solvino.Util.FindChildRecursive(Inno.transform, "valise");
		// Hiding is done by scaling the suitcase to zero, not by deactivating it.
		Assert.Equal(Vector3.zero, valise.localScale);
		Wait(0.5f);
		Assert.Equal(Vector3.one, valise.localScale);
	}

	[Fact]
	public void SetCurrentObjectiveShowsThenHidesTheObjective()
	{
		Play(root =>
		{
			// A localization key; the label is expected to show its translated text.
			Ev<USSetCurrentObjective>(0f).objectiveTextKey = "Objective_FeedMonster";
			Ev<USSetCurrentObjective>(2f).showObjective = false;
		}, 1.5f);
		Assert.Equal("Feed the monster", Text("ObjectiveLabel"));
		// A tween factor of 1 means the objective's show tween has run to the end.
		Assert.Equal(1f, Panel.objectiveTweenParent.tweenFactor);
		Wait(1f);
		// Hiding also clears the panel's current objective string, not just its tween.
		Assert.Equal("", Panel.currentObjective);
		Assert.Equal(0f, Panel.objectiveTweenParent.tweenFactor);
	}

	[Fact]
	public void MasterAudioControlStartsThePlaylistAndStopsTheBus()
	{
		Play(root =>
		{
			// This event keeps the default action, which the test expects to start the named
			// playlist.
			USMasterAudioControl start = Ev<USMasterAudioControl>(0f);
			start.playlistName = "Act_04_Feast";
			USMasterAudioControl stop = Ev<USMasterAudioControl>(0f);
			stop.audioControlAction = USMasterAudioControl.AudioControlAction.StopBus;
			stop.busName = "Village_Amb_Bus";
		}, 0.2f);
		// Each state is checked in MasterAudio and also in the game's own fields, so the game
		// records the playlist and stopped bus too.
		Assert.Equal("Act_04_Feast", MasterAudio.CurrentPlaylistName);
		Assert.Equal("Act_04_Feast", Game.currentPlaylist);
		Assert.Contains("Village_Amb_Bus", MasterAudio.StoppedBuses);
		Assert.Contains("Village_Amb_Bus", Game.stoppedBusses);
	}

	[Fact]
	public void VFXGroupPlaysOnTheInnovatorForItsDuration()
	{
		Play(root =>
		{
			// A new object with a ParticleSystem, made into a prefab to serve as the emitter.
			GameObject emitter = Levels.Prefab(new GameObject("Sparkles", typeof(ParticleSystem)));
			ParticleGroupHandler handler = Inno.gameObject.AddComponent<ParticleGroupHandler>();
			VFXAttachmentGroup group = new VFXAttachmentGroup { VFXGroupName = "Sparkles" };
			// parentName "Model" is the child of the innovator that the emitter is attached under.
			group.vfx.Add(new VFXAttachment { emitterPrefab = emitter, parentName = "Model" });
			handler.vfxGroups.Add(group);
			// The event lasts 0.5 s, so by the second check at 0.8 s emission has been switched
			// off.
			USVFXGroup vfx = Ev<USVFXGroup>(0f, 0.5f);
			vfx.showOnInnovator = true;
			vfx.vfxGroupName = "Sparkles";
		}, 0.3f);
		ParticleSystem sparkles = Inno.GetComponentInChildren<ParticleSystem>();
		// Both the playing state and emission are checked, because only emission is expected to
		// change when the event ends.
		Assert.True(sparkles.isPlaying && sparkles.enableEmission);
		Wait(0.5f);
		Assert.False(sparkles.enableEmission);
	}

	[Fact]
	public void CustomUIControlsFadeTheBlockerAndPanelAndStartTheCredits()
	{
		Play(root =>
		{
			// The blocker's fade holds the timeline at 0, so the two later commands only run once
			// that fade is done.
			Ev<USCustomUIControls>(0f).command = USCustomUIControls.CustomUICommands.FadeInIntroBlocker;
			Ev<USCustomUIControls>(0.1f).command = USCustomUIControls.CustomUICommands.FadeOutGamePanel;
			Ev<USCustomUIControls>(0.2f).command = USCustomUIControls.CustomUICommands.StartCredits;
		}, 0.3f);
		// Held at the blocker's fade.
		Assert.False(seq.IsPlaying);
		Assert.Equal(0f, seq.RunningTime);
		Assert.True(Panel.screenBlocker.gameObject.activeSelf);
		// After 0.3 + 1.2 = 1.5 s, the fade, the panel fade-out and the credits have all taken
		// place.
		Wait(1.2f);
		Assert.Equal(1f, Panel.screenBlocker.alpha);
		Assert.Equal(0f, Panel.GetComponent<UIPanel>().alpha);
		Assert.True(MainMenuManager.instance.inCredits);
		Assert.IsType<AboutPanelChips>(MainMenuManager.instance.currentPanel);
		Assert.True(Finished);
	}

	[Fact]
	public void ShowDreamMessageHoldsTheTimelineUntilAClick()
	{
		Play(root =>
		{
			Ev<USShowDreamMessage>(0f).text = "Speech_Mayor_02";
			Ev<USShowDreamMessage>(0.1f).text = "";
		}, 1.5f);
		Assert.Equal("We are hungry.", Panel.largeScreenMessage.text);
		Assert.Equal(1f, Panel.largeScreenMessage.alpha);
		Assert.False(seq.IsPlaying);
		Assert.Equal(0f, seq.RunningTime);
		// Simulates a click on the fullscreen input, which releases the timeline held by the first
		// message.
		Program.Command("press FullscreenInput");
		Wait(1.5f);
		// The empty message fades the text out and goes on without a click.
		Assert.Equal(0f, Panel.largeScreenMessage.alpha);
		Assert.False(Panel.IsWaitingForFullscreenClick());
		Assert.True(Finished);
	}

	[Fact]
	public void ToggleDreamSequenceFadesTheDreamInAndOut()
	{
		Play(root =>
		{
			// The dream fades in over 1 s from time 0; the wake event starts at 2 s and fades out
			// over 1 s.
			USToggleDreamSequence dream = Ev<USToggleDreamSequence>(0f, 1f);
			dream.targetColor = Color.white;
			dream.visibleObjects.Add(Inno.gameObject);
			USToggleDreamSequence wake = Ev<USToggleDreamSequence>(2f, 1f);
			wake.enable = false;
			wake.targetColor = Color.white;
			wake.visibleObjects.Add(Inno.gameObject);
		}, 0.5f);
		Material plane = Game.dreamSequenceMaterialInstance;
		Assert.True(Game.dreamSequenceFadeOutPlane.activeSelf);
		// At 0.5 s, halfway through the 1 s fade, alpha is near 0.5; the range allows for frame
		// steps.
		Assert.InRange(plane.color.a, 0.3f, 0.7f);
		// Visible objects are moved to the WorldOnTop layer so they draw above the fade plane;
		// they go back to Player when the dream ends.
		Assert.Equal(LayerMask.NameToLayer("WorldOnTop"), Inno.gameObject.layer);
		Assert.Contains(MasterAudio.PlayingSounds, s => s.name == "Mentor_Dream_In");
		Wait(1f);
		Assert.Equal(1f, plane.color.a);
		Assert.Equal(0f, Panel.GetComponent<UIPanel>().alpha);
		// The total is now 3.5 s, past the wake event's end at 2 + 1 = 3 s.
		Wait(2f);
		Assert.Equal(0f, plane.color.a);
		Assert.False(Game.dreamSequenceFadeOutPlane.activeSelf);
		Assert.Equal(LayerMask.NameToLayer("Player"), Inno.gameObject.layer);
		Assert.Equal(1f, Panel.GetComponent<UIPanel>().alpha);
	}

	[Fact]
	public void ShowSpeechBubbleStepsThroughItsPromptsOnClicksAndTimedBubblesLastTheirDuration()
	{
		Play(root =>
		{
			// Clicks that come sooner than 0.5 s after a prompt appears are ignored.
			Game.buttonPromptLongDelay = 0.5f;
			USShowSpeechBubble say = Ev<USShowSpeechBubble>(0f);
			say.showOnInnovator = true;
			// The test expects this single key to play out as three prompts, one click each.
			say.speechText = "Speech_Mayor_01";
			say.pauseForUserInput = true;
			// A timed bubble placed on a sign, shown for 1 s and needing no click.
			USShowSpeechBubble note = Ev<USShowSpeechBubble>(0.1f, 1f);
			note.speechBubbleTransform = Levels.Child("Sign", root, new Vector3(4f, 0f, 0f)).transform;
			note.speechText = "Villager_Follow";
		}, 0.2f);
		// Joins the text of every speech bubble on screen with "|"; the result is an empty string
		// when no bubble is shown.
		Func<string> said = () => string.Join("|", MainMenuManager.instance.speechBubblesParent.GetComponentsInChildren<SpeechBubble>().Select(b => b.label.text));
		Assert.Equal("Welcome to our village!", said());
		Program.Command("press FullscreenInput"); // before the delay: ignored
		Assert.Equal("Welcome to our village!", said());
		foreach (string next in new[] { "We are hungry.", "Bring us potatoes!" })
		{
			// 0.6 s is longer than the 0.5 s prompt delay, so each click is accepted.
			Wait(0.6f);
			Program.Command("press FullscreenInput");
			Assert.Equal(next, said());
		}
		// The timeline is still held while the last prompt waits for a click.
		Assert.False(seq.IsPlaying);
		Wait(0.6f);
		Program.Command("press FullscreenInput");
		// The final click closes the bubble and resumes the timeline; the note fires 0.1 s later.
		Wait(0.5f);
		Assert.Equal("I will follow you!", said());
		// Another 1 s covers the note's duration, so no bubble remains.
		Wait(1f);
		Assert.Equal("", said());
		Assert.True(Finished);
	}

	[Fact]
	public void SetCharacterRotationTurnsTheInnovatorToATargetThenToTheCamera()
	{
		Play(root =>
		{
			USSetCharacterRotation turn = Ev<USSetCharacterRotation>(0f);
			turn.rotateInnovator = true;
			// The tree is 3 units along -x from the innovator, so turning toward it makes forward
			// equal Vector3.left.
			turn.targetThisTransform = Levels.Child("Tree", root, Inno.transform.position + new Vector3(-3f, 0f, 0f)).transform;
			USSetCharacterRotation pose = Ev<USSetCharacterRotation>(0.5f);
			pose.rotateInnovator = true;
			// The test expects facing the camera to turn the innovator toward -z, the side the
			// default preset's camera sits on.
			pose.faceTheCamera = true;
		}, 0.3f);
		Near(Vector3.left, Inno.transform.forward);
		Wait(0.5f);
		Near(Vector3.back, Inno.transform.forward);
	}

	[Fact]
	public void MoveAgentToWalksTheInnovatorThereHoldingTheTimelineAndTurnsOnArrival()
	{
		Transform spot = null;
		Play(root =>
		{
			// The spot is 6 units along +x. Facing is turned 180 degrees about y, so copying its
			// rotation makes forward equal Vector3.back.
			spot = Levels.Child("Spot", root, Inno.transform.position + new Vector3(6f, 0f, 0f)).transform;
			Transform facing = Levels.Child("Facing", root).transform;
			facing.rotation = Quaternion.Euler(0f, 180f, 0f);
			USMoveAgentTo move = Ev<USMoveAgentTo>(0f);
			move.useInnovator = true;
			move.destination = spot;
			move.pauseSequenceUntilArrival = true;
			move.useArrivalRotation = true;
			move.copyThisTransformRotation = facing;
		}, 0.5f);
		Assert.False(seq.IsPlaying);
		// After 0.5 s of walking from 6 units away, the innovator is expected to be 1 to 5 units
		// from the spot.
		Assert.InRange(Vector3.Distance(spot.position, Inno.transform.position), 1f, 5f);
		Wait(1.5f);
		Near(spot.position, Inno.transform.position);
		Near(Vector3.back, Inno.transform.forward);
		Assert.True(Finished);
	}

	[Fact]
	public void MultiMoveAgentToWaitsUntilAllHaveArrived()
	{
		Transform spot = null, far = null;
		Villager baker = null;
		Play(root =>
		{
			// The innovator walks 3 units along +z, while the baker crosses 20 units from x 10 to
			// x -10.
			spot = Levels.Child("Spot", root, Inno.transform.position + new Vector3(0f, 0f, 3f)).transform;
			far = Levels.Child("Far", root, new Vector3(-10f, 0f, 10f)).transform;
			baker = World.Villager("Baker", new Vector3(10f, 0f, 10f));
			baker.alwaysSkeptic = true;
			USMultiMoveAgentTo multi = Ev<USMultiMoveAgentTo>(0f);
			multi.agentsToMove.Add(new USMultiMoveAgentTo.AgentMovementData
			{
				useInnovator = true, destination = spot, useArrivalRotation = true, faceTheCamera = true,
			});
			// targetInnovator makes the baker turn toward the innovator on arrival, which the
			// check on the baker's forward confirms.
			multi.agentsToMove.Add(new USMultiMoveAgentTo.AgentMovementData { villagerName = "Baker", destination = far, useArrivalRotation = true, targetInnovator = true });
		}, 2f);
		// The innovator is there and turned; the villager still walks.
		Near(spot.position, Inno.transform.position);
		Near(Vector3.back, Inno.transform.forward);
		Assert.False(seq.IsPlaying);
		// Held up on the way, the villager tries its path again after two seconds.
		baker.agent.Stop();
		Wait(2.5f);
		Assert.Contains("[Warning] Retrying path because stopped along the way.", Engine.Log);
		Wait(5f);
		// A looser 0.5 tolerance is used for the villager's stopping point.
		Near(far.position, baker.transform.position, 0.5f);
		Near((Inno.transform.position - far.position).normalized, baker.transform.forward);
		Assert.True(Finished);
	}

	[Fact]
	public void MultiMoveAgentToWaitsForAnAgentWithoutArrivalRotation()
	{
		Villager baker = null;
		Play(root =>
		{
			baker = World.Villager("Baker", new Vector3(10f, 0f, 10f));
			baker.alwaysSkeptic = true;
			Transform far = Levels.Child("Far", root, new Vector3(-10f, 0f, 10f)).transform;
			// No arrival rotation is set. The checks expect the baker still walking and the
			// timeline not finished after 1 s.
			Ev<USMultiMoveAgentTo>(0f).agentsToMove.Add(new USMultiMoveAgentTo.AgentMovementData { villagerName = "Baker", destination = far });
		}, 1f);
		Assert.True(baker.IsInState(Villager.VillagerState.MoveTo));
		Assert.False(Finished);
	}

	[Fact]
	public void TeleportVillagerPutsTheInnovatorAtTheDestination()
	{
		Transform spot = null;
		Play(root =>
		{
			spot = Levels.Child("Spot", root, new Vector3(-4f, 0f, 7f)).transform;
			USTeleportVillager teleport = Ev<USTeleportVillager>(0f);
			teleport.useInnovator = true;
			teleport.destination = spot;
		}, 0.2f);
		Near(spot.position, Inno.transform.position);
	}

	[Fact]
	public void PlayVillagerAnimTriggersTheAnimationAndReturnsToIdleAtItsEnd()
	{
		Play(root =>
		{
			// The animation lasts 0.4 s; the trigger "Joy" is expected to reach the animator state
			// "ChipJoy".
			USPlayVillagerAnim anim = Ev<USPlayVillagerAnim>(0f, 0.4f);
			anim.useInnovator = true;
			anim.animTrigger = "Joy";
		}, 0.2f);
		Assert.True(InState("ChipJoy"));
		Wait(0.4f);
		Assert.True(InState("Idle"));
	}

	[Fact]
	public void PickUpObjectWalksToThePeelPicksItUpAndGoesOn()
	{
		GameObject peel = null;
		Play(root =>
		{
			// The peel lies 4 units along +x from the innovator.
			peel = Potato(Inno.transform.position + new Vector3(4f, 0f, 0f));
			peel.GetComponent<SingleWaste>().carryableType = CarryableType.Peels; // not one the innovator takes by touching
			USPickUpObject pick = Ev<USPickUpObject>(0f);
			pick.useInnovator = true;
			pick.carryTarget = peel.GetComponent<SingleWaste>();
		}, 0.3f);
		// The timeline is held until the pick-up is done, while the peel still lies in the world.
		Assert.False(seq.IsPlaying);
		Assert.True(peel.activeSelf);
		// At 1.1 s the innovator has picked the peel up: the take animation is playing and the
		// peel is deactivated.
		Wait(0.8f);
		Assert.True(InState("ChipTake"));
		Assert.False(peel.activeSelf);
		Assert.True(Finished);
	}

	[Fact]
	public void FollowUnfollowAndEveryoneUnfollowChangeWhoFollows()
	{
		Villager mayor = null, baker = null;
		Play(root =>
		{
			mayor = World.Villager("Mayor", new Vector3(10f, 0f, 0f), "Villager_Follow");
			mayor.followersRequirements = 3; // not believers: only the events make them follow
			baker = World.Villager("Baker", new Vector3(10f, 0f, 4f));
			baker.followersRequirements = 3;
			// The two follow events name the villager in two ways, by name and by direct
			// reference; both are expected to work.
			Ev<USFollowInnovator>(0f).villagerName = "Mayor";
			Ev<USFollowInnovator>(0f).villager = baker;
			// The mayor stops following at 1 s, and everyone else stops at 1.5 s.
			Ev<USUnfollowInnovator>(1f).villagerName = "Mayor";
			Ev<USEveryoneUnfollow>(1.5f);
		}, 0.8f);
		Assert.Equal(new[] { mayor, baker }, Inno.followers);
		// Both villagers start at x 10, so x below 8 after 0.8 s shows they walked toward the
		// innovator.
		Assert.True(mayor.transform.position.x < 8f && baker.transform.position.x < 8f);
		Assert.Contains(MainMenuManager.instance.speechBubblesParent.GetComponentsInChildren<UILabel>(), l => l.text == "I will follow you!");
		Wait(0.5f);
		Assert.Equal(new[] { baker }, Inno.followers);
		Assert.True(mayor.IsInState(Villager.VillagerState.IdleSkeptic));
		Wait(0.5f);
		Assert.Empty(Inno.followers);
		// Only the villagers still following when the everyone-unfollow event fires are expected
		// to become skeptic; the mayor had already left.
		Assert.True(baker.alwaysSkeptic && !baker.IsBeliever());
		Assert.False(mayor.alwaysSkeptic);
	}

	[Fact]
	public void ChangeVillagerEmotionShowsTheEmotionForItsDuration()
	{
		Play(root =>
		{
			Villager v = World.Villager("Baker", new Vector3(10f, 0f, 0f));
			// A face mesh with the Character_Face shader; emotions are shown by shifting its
			// texture offset.
			Levels.Child<SkinnedMeshRenderer>("Face", v.meshParent).sharedMaterials = new[] { new Material(Shader.Find("Character_Face")) };
			v.availableEmotions.Add(new Character.EmotionOffsets { emotion = "Normal" });
			// Joy's offset is (0.5, 0.25), which the material is expected to hold while the
			// emotion lasts.
			v.availableEmotions.Add(new Character.EmotionOffsets { emotion = "Joy", textureOffset = new Vector2(0.5f, 0.25f) });
			USChangeVillagerEmotion joy = Ev<USChangeVillagerEmotion>(0f, 0.5f);
			joy.villagerName = "Baker";
			joy.wantedEmotion = "Joy";
		}, 0.3f);
		Villager baker = Game.GetVillagerByName("Baker");
		// Reading .material gives the renderer's own material instance, which holds the changed
		// offsets.
		Material face = baker.GetComponentInChildren<SkinnedMeshRenderer>().material;
		Assert.Equal(0.5f, face.GetFloat("_OffsetX"));
		Assert.Equal(0.25f, face.GetFloat("_OffsetY"));
		Wait(0.5f);
		// When the 0.5 s duration ends, the face goes back to "Normal" with an offset of 0.
		Assert.Equal("Normal", baker.currentEmotion);
		Assert.Equal(0f, face.GetFloat("_OffsetX"));
	}

	// The main level is built a few frames after the start, behind the menu: these samples run from then.
	[Fact]
	public void AutoPlaySequencePlaysAfterItsDelay()
	{
		Extend(root =>
		{
			AutoPlaySequence auto = Levels.Child<AutoPlaySequence>("AutoPlay", root);
			auto.sequence = seq;
			auto.delay = 2f;
		});
		// Reloads level 0, which builds the main level with the sample attached; no StartToGame is
		// needed.
		Application.LoadLevel(0);
		Wait(1.5f);
		Assert.DoesNotContain("[Log] [Sequencer] Play Cutscene", Engine.Log);
		Wait(1f);
		// Assert.Single checks that the play line was logged exactly once, shortly after the 2 s
		// delay.
		Assert.Single(Engine.Log, "[Log] [Sequencer] Play Cutscene");
	}

	[Fact]
	public void AlterPlaybackLowersThePlaybackRateForFiveSeconds()
	{
		float start = 0f;
		Extend(root =>
		{
			// Time is recorded when the level is built, so the expected rate is measured from
			// then.
			start = Time.time;
			Levels.Child<AlterPlaybackForASequence>("SlowDown", root).sequence = seq;
		});
		Application.LoadLevel(0);
		Wait(2f);
		// The expected rate is 1 minus the elapsed seconds, so after about 2 s it is about -1,
		// checked to one decimal place.
		Assert.Equal(1f - (Time.time - start), seq.PlaybackRate, 1);
		Wait(4f);
		// After about 6 s the rate stays at -4, which is 1 - 5: it falls for five seconds and then
		// holds.
		Assert.Equal(-4f, seq.PlaybackRate, 1);
	}

	[Fact]
	public void BasicCharacterControlsPushWithWASDExceptDuringTheCutscene()
	{
		Rigidbody body = null;
		Build(root =>
		{
			// The ball is at z 30, away from the other scene objects.
			body = Levels.Child<Rigidbody>("Ball", root, new Vector3(0f, 0f, 30f));
			BasicCharacterControls controls = body.gameObject.AddComponent<BasicCharacterControls>();
			controls.strength = 900f;
			// The controls ignore input while this sequencer plays.
			controls.cutscene = seq;
			// An event at 5 s gives the cutscene enough length to still be playing during the last
			// hold.
			Ev<USToggleSuitcase>(5f);
		});
		Action<KeyCode, KeyCode> hold = (a, b) =>
		{
			Input.SetKey(a, true); Input.SetKey(b, true);
			Wait(0.5f);
			Input.SetKey(a, false); Input.SetKey(b, false);
		};
		hold(KeyCode.W, KeyCode.D);
		// W with D is expected to push toward -x and +z with equal strength, as the next check
		// confirms.
		Assert.True(body.velocity.x < -5f && body.velocity.z > 5f, body.velocity.ToString());
		Assert.Equal(-body.velocity.x, body.velocity.z, 3);
		// Holding the opposite keys for the same time is expected to cancel the earlier velocity,
		// so the final check shows that W and D added nothing while the cutscene played.
		hold(KeyCode.S, KeyCode.A);
		seq.Play();
		hold(KeyCode.W, KeyCode.D);
		Near(Vector3.zero, body.velocity);
	}

	[Fact]
	public void AmbientLightAdjusterSetsTheAmbientLight()
	{
		// Building the level applies the adjuster's colour to the render settings.
		Build(root => Levels.Child<AmbientLightAdjuster>("Ambient", root).ambientLightColor = new Color(0.2f, 0.3f, 0.4f));
		Assert.Equal(new Color(0.2f, 0.3f, 0.4f), RenderSettings.ambientLight);
	}
}
