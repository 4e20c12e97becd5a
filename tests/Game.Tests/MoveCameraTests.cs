// Moving the innovator (hold and scripted), tapping world objects, the follow camera and its volumes.
using UnityEngine;
using Player;
using Xunit;

public class MoveCameraTests : GameTest
{
	/// <summary>Records what the tap routing delivers to the object it sits on.</summary>
	public class TapProbe : MonoBehaviour
	{
		public int presses, taps;
		void OnPressedClickTouch() { presses++; }
		void OnColliderTap() { taps++; }
	}

	/// <summary>
	/// These are re-read on every use, so they follow the objects of the level that is built now.
	/// </summary>
	static FollowCamera Cam { get { return Levels.MainCamera.GetComponent<FollowCamera>(); } }
	static PlayerMovement Mover { get { return Levels.Innovator.GetComponent<PlayerMovement>(); } }
	static Vector3 Pos { get { return Levels.Innovator.transform.position; } }
	/// <summary>
	/// The animator's Speed parameter: 1 while held, 0 once stopped, and 5.5 during a scripted
	/// MoveTo.
	/// </summary>
	static float Speed { get { return Levels.Innovator.GetComponentInChildren<Animator>().GetFloat("Speed"); } }

	static CameraPreset Preset(string in_name, float in_ortho, float in_duration = 1f)
	{
		// A follow-player preset 10 up and 10 back from the target, with the given orthographic
		// size. It blends over one second unless told otherwise.
		return new CameraPreset { presetName = in_name, followPlayer = true, relativeCameraPos = new Vector3(0f, 10f, -10f), orthoCameraDistance = in_ortho, transitionToDuration = in_duration };
	}

	static void Near(Vector3 in_expected, Vector3 in_actual, float in_tolerance = 0.01f)
	{
		// Compares by distance, not exact equality, and the failure message shows both vectors.
		Assert.True(Vector3.Distance(in_expected, in_actual) <= in_tolerance, "expected " + in_expected + " got " + in_actual);
	}

	/// <summary>A trigger box in the main level, as a scene volume would be.</summary>
	static GameObject Volume(string in_name, Transform in_parent, Vector3 in_pos)
	{
		GameObject go = Levels.Child(in_name, in_parent, in_pos);
		BoxCollider box = go.AddComponent<BoxCollider>();
		// A 2-unit trigger cube centred on the given position. The volume test walks the innovator
		// into it.
		box.size = new Vector3(2f, 2f, 2f);
		box.isTrigger = true;
		return go;
	}

	[Fact]
	public void HoldingWalksTowardThePointThenSlidesAndTheFirstMoveSwitchesCameraAndSaves()
	{
		Levels.ExtendMain = root =>
		{
			Cam.cameraPresets.Add(Preset("Wide", 12f));
			Levels.Innovator.cameraPresetOnFirstMove = "Wide";
			// At locomotionSpeed 3, thirty held frames carry the innovator to about x = 3, facing
			// +x.
			Levels.Innovator.GetComponent<PlayerMovement>().locomotionSpeed = 3f;
		};
		StartToGame();
		// No save exists before the first move. The first move both switches the preset to Wide
		// and writes the save.
		Assert.False(SaveGameManager.HasValidSavegame(SaveGameManager.savegameName));

		Input.SetMousePosition(Camera.main.WorldToScreenPoint(new Vector3(10f, 0f, 0f)));
		Input.SetMouseButton(0, true);
		Program.Frames(30);
		Near(new Vector3(3f, 0f, 0f), Pos, 0.15f);
		Assert.True(Levels.Innovator.transform.forward.x > 0.99f);
		Assert.Equal(1f, Speed);
		Assert.Equal("Wide", Cam.currentPreset.presetName);
		Assert.True(SaveGameManager.HasValidSavegame(SaveGameManager.savegameName));

		// After release it slides at a tenth of its speed for stoppingTime (0.2 s), then stops.
		float heldX = Pos.x;
		Input.SetMouseButton(0, false);
		Wait(0.5f);
		Assert.Equal(0f, Speed);
		// A tenth of speed 3 is 0.3 units/s, and over stoppingTime 0.2 s that is 0.06, so the
		// slide must fall between 0.05 and 0.07.
		Assert.InRange(Pos.x - heldX, 0.05f, 0.07f);
		heldX = Pos.x;
		Wait(0.5f);
		Assert.Equal(heldX, Pos.x);

		// Only the first move changes the preset.
		Cam.SetCameraPreset("Default");
		// A second move after resetting to Default leaves the preset alone. Holding toward (0, 10)
		// moves the innovator along +z.
		Program.Command("hold 0 10 0.5");
		Assert.Equal("Default", Cam.currentPreset.presetName);
		Assert.True(Pos.z > 1f);
	}

	[Fact]
	public void HoldingDoesNothingWhileAPanelIsOpenOrMovementIsBarred()
	{
		StartToGame();
		Program.Command("press GameOptionsButton");
		Assert.NotNull(MainMenuManager.instance.currentPopupPanel);
		// An open popup swallows the hold, so the innovator stays at the origin.
		Program.Command("hold 10 0 0.5");
		Near(Vector3.zero, Pos);
		Program.Command("press CloseButton");
		Assert.Null(MainMenuManager.instance.currentPopupPanel);

		// With movement barred the hold is ignored as well; allowing it again lets the same hold
		// move past x = 2.
		Mover.SetMovementAllowed(false);
		Program.Command("hold 10 0 0.5");
		Near(Vector3.zero, Pos);
		Mover.SetMovementAllowed(true);
		Program.Command("hold 10 0 0.5");
		Assert.True(Pos.x > 2f);
	}

	[Fact]
	public void ScriptedMovesEndOnArrivalAndTeleportAndRotateStopThem()
	{
		Villager baker = null;
		// alwaysSkeptic keeps the Baker out of the innovator's followers, so only the scripted
		// moves below move him.
		Levels.ExtendMain = root => { baker = World.Villager("Baker", new Vector3(-4f, 0f, 4f)); baker.alwaysSkeptic = true; };
		StartToGame();
		baker.MoveTo(new Vector3(-4f, 0f, 8f));
		Wait(0.5f);
		Assert.True(baker.IsDoingMoveTo());
		Wait(1f);
		Assert.False(baker.IsDoingMoveTo());
		// A 4-unit MoveTo ends within 1.5 s, stopping up to 0.3 short of the target.
		Assert.InRange(baker.transform.position.z, 7.7f, 8f);
		baker.Teleport(new Vector3(-8f, 0f, 0f));
		baker.RotateTo(Vector3.right);
		Wait(0.5f);
		Near(new Vector3(-8f, 0f, 0f), baker.transform.position);
		Near(Vector3.right, baker.transform.forward);

		Innovator inn = Levels.Innovator;
		inn.MoveTo(new Vector3(0f, 0f, 6f));
		Wait(0.5f);
		Assert.True(inn.IsDoingMoveTo());
		// A scripted move drives Speed at 5.5, unlike the 1 of a held move.
		Assert.Equal(5.5f, Speed, 1);
		Wait(1f);
		Assert.False(inn.IsDoingMoveTo());
		Near(new Vector3(0f, 0f, 6f), Pos);

		// With stoppingDistance 2, the move back to the origin ends about 2 units short, at z
		// between 1.8 and 2.
		Mover.navAgent.stoppingDistance = 2f;
		inn.MoveTo(new Vector3(0f, 0f, 0f));
		Wait(1.5f);
		Assert.False(inn.IsDoingMoveTo());
		Assert.InRange(Pos.z, 1.8f, 2f);

		inn.MoveTo(new Vector3(10f, 0f, 2f));
		Wait(0.2f);
		// A teleport during a MoveTo ends the move, and the innovator stays where it was
		// teleported.
		inn.Teleport(new Vector3(-5f, 0f, 0f), true);
		Wait(0.5f);
		Assert.False(inn.IsDoingMoveTo());
		Near(new Vector3(-5f, 0f, 0f), Pos);

		inn.MoveTo(new Vector3(-5f, 0f, 8f));
		Wait(0.2f);
		Vector3 stoppedAt = Pos;
		// RotateTo also ends a MoveTo in progress: the position freezes where it was and only the
		// facing changes.
		inn.RotateTo(Vector3.left);
		Wait(0.5f);
		Near(stoppedAt, Pos);
		Near(Vector3.left, inn.transform.forward);
		Assert.False(inn.IsDoingMoveTo());
	}

	[Fact]
	public void ShortTapsReachTheTappedObjectUnlessAPanelOrAFullscreenClickTakesThem()
	{
		TapProbe probe = null;
		Levels.ExtendMain = root =>
		{
			GameObject sign = Levels.Child("Sign", root.transform, new Vector3(4f, 0f, 4f));
			probe = sign.AddComponent<TapProbe>();
			sign.AddComponent<ColliderTap>().target = sign;
			// The Board child's collider forwards mouse messages to the Sign, so a tap on the
			// board reaches the probe.
			Levels.Child<BoxCollider>("Board", sign.transform).gameObject.AddComponent<ForwardMouseMessages>().targetObject = sign;
		};
		StartToGame();
		Program.Command("tap 4 4");
		Assert.Equal(1, probe.presses);
		Assert.Equal(1, probe.taps);
		// A half-second hold still delivers a press but no tap, because only a short touch counts
		// as a tap.
		Program.Command("hold 4 4 0.5");
		Assert.Equal(2, probe.presses);
		Assert.Equal(1, probe.taps);

		Program.Command("press GameOptionsButton");
		// With the options popup open, the press still reaches the object but the tap does not.
		Program.Command("tap 4 4");
		Assert.Equal(3, probe.presses);
		Assert.Equal(1, probe.taps);
		Program.Command("press CloseButton");

		GamePanel panel = MainMenuManager.instance.GetPanel<GamePanel>();
		int clicks = 0;
		GamePanel.OnFullscreenClick listener = () => clicks++;
		// While the fullscreen click is active it takes the tap before the world sees it: the
		// press count stays at 3 and only the listener fires.
		panel.ActivateFullscreenClick(true, listener);
		Program.Command("tap 4 4");
		Assert.Equal(3, probe.presses);
		Program.Command("press FullscreenInput");
		Assert.Equal(1, clicks);
		// Deactivation is done with the same listener that was added.
		panel.ActivateFullscreenClick(false, listener);

		// An open ResearchPanel blocks both counts. After it closes and half a second passes, both
		// the press and the tap get through again.
		MainMenuManager.instance.ShowPanel<ResearchPanel>();
		Wait(0.5f);
		Program.Command("tap 4 4");
		Assert.Equal(3, probe.presses);
		Program.Command("press CloseButton");
		Wait(0.5f);
		Program.Command("tap 4 4");
		Assert.Equal(4, probe.presses);
		Assert.Equal(2, probe.taps);
	}

	[Fact]
	public void PresetsBlendWithTheirCurveThenFollowWithSmoothing()
	{
		Levels.ExtendMain = root => Cam.cameraPresets.Add(Preset("Wide", 12f));
		StartToGame();
		Transform cam = Levels.MainCamera.transform;
		// The starting preset sits at (0, 17, -11) with orthographic size 8.
		Near(new Vector3(0f, 17f, -11f), cam.position);
		Cam.SetCameraPreset("Wide");
		// Nine frames into the one-second blend is t = 0.3, with 30 frames to a second as the
		// timings here assume. Size and position both lerp by the preset's curve at that t.
		Program.Frames(9);
		Assert.True(Cam.IsInTransition());
		float f = Cam.currentPreset.transitionCurve.Evaluate(0.3f);
		Assert.Equal(Mathf.Lerp(8f, 12f, f), Levels.MainCamera.orthographicSize, 3);
		Near(Vector3.Lerp(new Vector3(0f, 17f, -11f), new Vector3(0f, 10f, -10f), f), cam.position);
		// Thirty-one frames in all pass the one-second blend, so the transition has ended at the
		// Wide pose.
		Program.Frames(22);
		Assert.False(Cam.IsInTransition());
		Assert.Equal(12f, Levels.MainCamera.orthographicSize);
		Near(new Vector3(0f, 10f, -10f), cam.position);
		Near(new Vector3(0f, -1f, 1f).normalized, cam.forward);

		// Follow: the camera closes positionSmoothing * dt of the gap each frame.
		Cam.currentPreset.usePositionSmoothing = true;
		Levels.Innovator.Teleport(new Vector3(3f, 0f, 0f));
		Program.Frames(1);
		// One frame after a 3-unit jump the camera has closed 0.5 of the gap, a sixth.
		Assert.Equal(0.5f, cam.position.x, 2);
		Wait(2f);
		Near(new Vector3(3f, 10f, -10f), cam.position);

		Cam.SetCameraPreset(0);
		Program.Frames(3);
		Assert.True(Cam.IsInTransition());
		// ForceCompleteTransition jumps to the end pose at once: the default offset from the
		// innovator, who is now at x = 3.
		Cam.ForceCompleteTransition();
		Assert.False(Cam.IsInTransition());
		Near(new Vector3(3f, 17f, -11f), cam.position);
	}

	[Fact]
	public void PresetsAreChosenByNameIndexOrObjectAndLookAtATargetOrHoldAWorldPose()
	{
		Levels.ExtendMain = root => Cam.cameraPresets.Add(Preset("Wide", 12f));
		StartToGame();
		FollowCamera follow = Cam;
		Transform cam = Levels.MainCamera.transform;
		CameraPreset start = follow.currentPreset, wide = follow.cameraPresets[1];
		// An unknown name and an index past the list (only 0 and 1 exist) both leave the current
		// preset in place.
		follow.SetCameraPreset("Nowhere");
		follow.SetCameraPreset(2);
		Assert.Same(start, follow.currentPreset);
		// Setting the default while the default is in use switches to it at once.
		follow.SetDefaultPreset("Wide");
		Assert.Same(wide, follow.currentPreset);

		Transform tower = Levels.Child("Tower", null, new Vector3(5f, 0f, 5f)).transform;
		CameraPreset lookAt = new CameraPreset { useLookAtTarget = true, lookAtTarget = tower, relativeCameraPos = new Vector3(0f, 5f, -5f), transitionToDuration = 0f };
		follow.SetCameraPreset(lookAt);
		Program.Frames(1);
		// The camera sits at the look-at target plus relativeCameraPos, (5, 0, 5) + (0, 5, -5),
		// and faces the target. transitionToDuration 0 applies this within one frame.
		Near(new Vector3(5f, 5f, 0f), cam.position);
		Near(new Vector3(0f, -5f, 5f).normalized, cam.forward);

		// A new default waits while another preset is in use; reverting goes to it.
		follow.SetDefaultPreset("Default");
		Assert.Same(lookAt, follow.currentPreset);
		follow.RevertToDefaultPreset();
		Assert.Same(start, follow.currentPreset);

		// A world-pose preset ignores the player and the target, and uses the given position and
		// Euler rotation.
		follow.SetCameraPreset(new CameraPreset { useWorldLocationAndRotation = true, worldLocation = new Vector3(1f, 2f, 3f), worldRotation = new Vector3(30f, 45f, 0f), transitionToDuration = 0f });
		Program.Frames(1);
		Near(new Vector3(1f, 2f, 3f), cam.position);
		Assert.True(Quaternion.Angle(Quaternion.Euler(30f, 45f, 0f), cam.rotation) < 0.1f);
	}

	[Fact]
	public void VolumesSetTheZoneDefaultOrACustomPresetOnceTheirMarkerIsDone()
	{
		CameraVolume custom = null;
		Levels.ExtendMain = root =>
		{
			Cam.cameraPresets.Add(Preset("Wide", 12f));
			// Zone, at x = 6, sets Wide as the zone's default. Lookout, at x = -6, has its own
			// Close preset, which waits for Gate_Opened.
			CameraVolume zone = Volume("Zone", root.transform, new Vector3(6f, 0f, 0f)).AddComponent<CameraVolume>();
			zone.zoneDefaultPreset = "Wide";
			custom = Volume("Lookout", root.transform, new Vector3(-6f, 0f, 0f)).AddComponent<CameraVolume>();
			custom.cameraVolumeType = CameraVolume.CameraVolumeMode.UseCustomPreset;
			custom.customPreset = Preset("Close", 5f);
			custom.progressionMarkerNeeded = "Gate_Opened";
		};
		StartToGame();
		FollowCamera follow = Cam;
		Program.Command("hold 10 0 1.1");
		Assert.Equal("Wide", follow.currentDefaultPreset.presetName);
		Assert.Equal("Wide", follow.currentPreset.presetName);
		// The innovator reaches the Lookout box while the marker is not done, so the preset stays
		// Wide.
		Program.Command("hold -10 0 2.2");
		Assert.InRange(Pos.x, -7f, -5f);
		Assert.Equal("Wide", follow.currentPreset.presetName);

		Program.Command("hold 10 0 1");
		// With the marker done, walking back into Lookout applies its custom preset. Leaving
		// reverts to the current default, which is still Wide.
		Levels.Game.MarkProgressionDone("Gate_Opened");
		Program.Command("hold -10 0 1");
		Assert.Same(custom.customPreset, follow.currentPreset);
		Program.Command("hold 10 0 1");
		Assert.Equal("Wide", follow.currentPreset.presetName);
	}
}
