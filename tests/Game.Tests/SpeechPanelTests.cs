// Speech bubbles, their trigger and the tap indicator; the game panel's counters, objective and fades.
using UnityEngine;
using JaltaVan;
using Player;
using Xunit;

public class SpeechPanelTests : GameTest
{
	/// <summary>
	/// Looked up on every use, so each test reads the panel held by the current menu manager
	/// instance.
	/// </summary>
	static GamePanel Panel { get { return MainMenuManager.instance.GetPanel<GamePanel>(); } }
	/// <summary>
	/// Finds the object by name in the scene and reads its label text; a missing object or label
	/// throws instead of returning empty.
	/// </summary>
	static string Text(string in_name) { return GameObject.Find(in_name).GetComponent<UILabel>().text; }

	static void Near(Vector3 in_expected, Vector3 in_actual)
	{
		// Allows 0.01 world units of distance, so float drift from tweens and camera math does not
		// fail the check; the message shows both vectors.
		Assert.True(Vector3.Distance(in_expected, in_actual) <= 0.01f, "expected " + in_expected + " got " + in_actual);
	}

	/// <summary>Placed above its owner, facing the camera, scaled with the orthographic size.</summary>
	static void Over(Transform in_owner, Transform in_marker, Transform in_scaled, float in_scale)
	{
		Near(in_owner.position + Vector3.up * 2f, in_marker.position);
		Near(-Camera.main.transform.forward, in_marker.forward);
		// The factor differs per marker: bubbles are checked with 2, the tap indicator with 0.1.
		Near(Vector3.one * Camera.main.orthographicSize * in_scale, in_scaled.localScale);
	}

	[Fact]
	public void BubblesShowInTheirStyleFollowTheirOwnerAndPromptAfterTheirDelay()
	{
		StartToGame();
		Transform owner = Levels.Child("Mayor", Levels.GameplayRoot.transform, new Vector3(2f, 0f, 2f)).transform;
		GameManager game = Levels.Game;
		// One owner gets three bubbles. The default style is Above. Two bubbles are made with true
		// and later show a prompt. The Numbers bubble is made with false and still has none after
		// 2.1 s.
		SpeechBubble shortText = game.ShowSpeechBubbleForTransform(owner, "UI_Play", true);
		SpeechBubble longText = game.ShowSpeechBubbleForTransform(owner, "Speech_Mayor_01", true, SpeechBubble.SpeechBubbleStyle.Below);
		SpeechBubble numbers = game.ShowSpeechBubbleForTransform(owner, "UI_Resume", false, SpeechBubble.SpeechBubbleStyle.Numbers);
		Assert.Equal("SpeechBubbleAbove(Clone)", shortText.name);
		Assert.Equal("SpeechBubbleBelow(Clone)", longText.name);
		Assert.Equal("SpeechBubbleNumbers(Clone)", numbers.name);
		Assert.Same(MainMenuManager.instance.speechBubblesParent.transform, numbers.transform.parent);
		// The keys UI_Play and Speech_Mayor_01 are checked against their localized texts only
		// after a frame has run.
		Program.Frames(1);
		Assert.Equal("Play", shortText.label.text);
		Assert.Equal("Welcome to our village!", longText.label.text);

		// Short texts prompt after buttonPromptShortDelay (0.5 s), long ones after buttonPromptLongDelay (2 s).
		Wait(0.3f);
		Assert.False(shortText.buttonPromptParent.activeSelf);
		// At 0.3 s no prompt is up. At 0.6 s the short text's prompt (0.5 s delay) is up, but the
		// long one's (2 s delay) is not.
		Wait(0.3f);
		Assert.True(shortText.buttonPromptParent.activeSelf);
		Assert.False(longText.buttonPromptParent.activeSelf);
		// The total wait is now 2.1 s, past the long delay, so the long bubble prompts as well.
		Wait(1.5f);
		Assert.True(longText.buttonPromptParent.activeSelf);
		Assert.False(numbers.buttonPromptParent.activeSelf);

		// Changing to a long text hides the prompt and restarts the timer with the long delay. The
		// prompt is still off at 1 s and on at 2.1 s.
		shortText.ChangeText("Speech_Mayor_02");
		Assert.Equal("We are hungry.", shortText.label.text);
		Assert.False(shortText.buttonPromptParent.activeSelf);
		Wait(1f);
		Assert.False(shortText.buttonPromptParent.activeSelf);
		Wait(1.1f);
		Assert.True(shortText.buttonPromptParent.activeSelf);

		// The bubble follows its owner on the next frame: 2 units above it, facing the camera,
		// scaled at 2 times the orthographic size.
		owner.position = new Vector3(-3f, 0f, 4f);
		Program.Frames(1);
		Over(owner, longText.transform, longText.parentObject.transform, 2f);
		// Destroying the owner hides every bubble it had within two frames, instead of leaving
		// them at its last place.
		Object.Destroy(owner.gameObject);
		Program.Frames(2);
		Assert.False(longText.parentObject.activeSelf);
		Assert.False(numbers.parentObject.activeSelf);
	}

	[Fact]
	public void TriggerShowsABubbleAndItsPresetWhileThePlayerIsInside()
	{
		SpeechBubbleTrigger trigger = null;
		Levels.ExtendMain = root =>
		{
			// The signpost sits at x 5 and the 2-unit box spans x 4 to 6, so walking toward x 10
			// passes through it.
			GameObject sign = Levels.Child("Signpost", root.transform, new Vector3(5f, 0f, 0f));
			BoxCollider box = sign.AddComponent<BoxCollider>();
			box.size = new Vector3(2f, 2f, 2f);
			box.isTrigger = true;
			trigger = sign.AddComponent<SpeechBubbleTrigger>();
			trigger.text = "Speech_Mayor_03";
			trigger.useCameraPreset = true;
			trigger.cameraPreset = new CameraPreset { presetName = "Sign", useLookAtTarget = true, lookAtTarget = sign.transform, orthoCameraDistance = 5f };
		};
		StartToGame();
		Transform bubbles = MainMenuManager.instance.speechBubblesParent.transform;
		// Holds the pointer toward (10, 1) for one second, long enough to be inside the box.
		Program.Command("hold 10 0 1");
		SpeechBubble bubble = bubbles.GetComponentInChildren<SpeechBubble>();
		Assert.Same(trigger.transform, bubble.currentOwner);
		Assert.Equal("Bring us potatoes!", bubble.label.text);
		Assert.Equal("Sign", Levels.MainCamera.GetComponent<FollowCamera>().currentPreset.presetName);

		Program.Command("hold -10 0 1");
		// Compared with ==, which Unity's object overload makes true for a destroyed object.
		// Leaving the box destroys the bubble instead of just hiding it.
		Assert.True(bubble == null);
		// Leaving also restores the follow camera's Default preset in place of the trigger's Sign
		// preset.
		Assert.Equal("Default", Levels.MainCamera.GetComponent<FollowCamera>().currentPreset.presetName);
	}

	[Fact]
	public void TapIndicatorFollowsTheObjectItMarks()
	{
		Transform cart = null;
		Levels.ExtendMain = root =>
		{
			// The cart and its trigger have no parent. The trigger does not move with the cart as
			// a child; it follows it through transformToFollow.
			cart = Levels.Child("Cart", null, new Vector3(5f, 0f, 0f)).transform;
			GameObject go = Levels.Child("CartTrigger", null);
			SphereCollider range = go.AddComponent<SphereCollider>();
			range.radius = 3f;
			range.isTrigger = true;
			TriggerSequence trigger = go.AddComponent<TriggerSequence>();
			trigger.transformToFollow = cart;
			trigger.sequenceToPlay = Levels.Child<USSequencer>("CartSequence", null);
		};
		StartToGame();
		// The true argument includes inactive children. The indicator exists from the start but
		// stays inactive until the player is in range.
		TapIndicator indicator = MainMenuManager.instance.speechBubblesParent.GetComponentInChildren<TapIndicator>(true);
		Assert.False(indicator.gameObject.activeSelf);
		Program.Command("hold 10 0 0.5");
		Assert.True(indicator.gameObject.activeSelf);
		// Moving the cart after activation checks that the indicator tracks it: above the cart,
		// facing the camera, at 0.1 of the orthographic size.
		cart.position = new Vector3(5f, 0f, 1f);
		Program.Frames(2);
		Over(cart, indicator.transform, indicator.parentObject.transform, 0.1f);
	}

	[Fact]
	public void CountersSlideWithTheCountsAndTheWasteLabelFollowsTheCarryable()
	{
		// The Baker follows only once Met_Mayor is done, so the follower counter starts at 0.
		Levels.ExtendMain = root => World.Villager("Baker", new Vector3(-4f, 0f, 4f)).progressionMarkerRequirement = "Met_Mayor";
		StartToGame();
		GamePanel panel = Panel;
		Assert.Equal("0", Text("FollowersCounterLabel"));
		// An x of -200 is the counter's hidden place and zero its shown place; it slides in when
		// the count becomes 1.
		Near(new Vector3(-200f, 0f, 0f), panel.followersTweenParent.transform.localPosition);
		Levels.Game.MarkProgressionDone("Met_Mayor");
		Wait(0.5f);
		Assert.Equal("1", Text("FollowersCounterLabel"));
		Near(Vector3.zero, panel.followersTweenParent.transform.localPosition);
		Assert.Equal(1f, panel.upDownTweenParent.tweenFactor);

		Levels.Innovator.GivePotatoes(5);
		Wait(0.5f);
		Assert.Equal("5", Text("WasteCounterLabel"));
		Assert.Equal(1f, panel.wasteTweenParent.tweenFactor);
		Assert.Equal("Potatoes", panel.wasteTypeLabel.text);

		// Switching to peels drops the carried potatoes. The counter reads 0 and its tween goes
		// back to the hidden x of -200.
		Levels.Game.SetCurrentAllowedCarryable(CarryableType.Peels);
		Wait(0.5f);
		Assert.Equal("Peels", panel.wasteTypeLabel.text);
		Assert.Equal("0", Text("WasteCounterLabel"));
		Assert.Equal(0f, panel.wasteTweenParent.tweenFactor);
		Near(new Vector3(-200f, 0f, 0f), panel.wasteTweenParent.transform.localPosition);

		Levels.Game.SetCurrentAllowedCarryable(CarryableType.Potato);
		// The counter reads 3, not 8, because the five given before were lost on the switch.
		Levels.Innovator.GivePotatoes(3);
		Wait(0.5f);
		Assert.Equal("Potatoes", panel.wasteTypeLabel.text);
		Assert.Equal("3", Text("WasteCounterLabel"));
		Assert.Equal(1f, panel.wasteTweenParent.tweenFactor);
	}

	[Fact]
	public void ObjectiveSlidesOutSwapsAndSlidesBackIn()
	{
		StartToGame();
		GamePanel panel = Panel;
		Wait(1f);
		Assert.Equal("Gather potatoes", panel.objectiveLabel.text);
		Assert.Equal(1f, panel.objectiveTweenParent.tweenFactor);
		// currentObjective changes at once. The label keeps the old text through 0.2 s and shows
		// the new one by 0.4 s.
		panel.ShowObjectiveText("Objective_FeedMonster");
		Assert.Equal("Objective_FeedMonster", panel.currentObjective);
		Wait(0.2f);
		Assert.Equal("Gather potatoes", panel.objectiveLabel.text);
		Wait(0.2f);
		Assert.Equal("Feed the monster", panel.objectiveLabel.text);
		Wait(0.3f);
		// At 0.7 s the tween factor is 0 (out). By 1.3 s it is back at 1, with the new text
		// showing.
		Assert.Equal(0f, panel.objectiveTweenParent.tweenFactor);
		Wait(0.6f);
		Assert.Equal(1f, panel.objectiveTweenParent.tweenFactor);

		// Hiding slides the objective out and clears currentObjective to the empty string.
		panel.HideObjective();
		Wait(0.4f);
		Assert.Equal(0f, panel.objectiveTweenParent.tweenFactor);
		Assert.Equal("", panel.currentObjective);
	}

	[Fact]
	public void BlockerAndLargeMessageFadeAndClearWaitingForFadeWhenDone()
	{
		StartToGame();
		GamePanel panel = Panel;
		// The fade runs about half a second. Alpha is midway at 0.25 s and waitingForFade is set
		// throughout; by 0.6 s alpha is 1 and the flag is cleared.
		panel.FadeInScreenBlocker();
		Wait(0.25f);
		Assert.True(panel.waitingForFade);
		Assert.InRange(panel.screenBlocker.alpha, 0.3f, 0.7f);
		Wait(0.35f);
		Assert.False(panel.waitingForFade);
		Assert.Equal(1f, panel.screenBlocker.alpha);
		// The blocker stays active while fading out and is deactivated only when the fade is done.
		panel.FadeOutScreenBlocker();
		Wait(0.25f);
		Assert.True(panel.screenBlocker.gameObject.activeSelf);
		Wait(0.35f);
		Assert.False(panel.waitingForFade);
		Assert.False(panel.screenBlocker.gameObject.activeSelf);

		panel.SetLargeScreenText("UI_Play");
		Wait(0.6f);
		Assert.Equal("Play", panel.largeScreenMessage.text);
		Assert.Equal(1f, panel.largeScreenMessage.alpha);
		Assert.False(panel.waitingForFade);
		// A new text while one shows fades the old one out first. At 0.3 s the old text is partly
		// faded and inTextTransition is set; by 1.1 s the new text is at full alpha and both flags
		// are cleared.
		panel.SetLargeScreenText("UI_Resume");
		Wait(0.3f);
		Assert.True(panel.inTextTransition);
		Assert.Equal("Play", panel.largeScreenMessage.text);
		Assert.InRange(panel.largeScreenMessage.alpha, 0.2f, 0.8f);
		Wait(0.8f);
		Assert.False(panel.inTextTransition);
		Assert.False(panel.waitingForFade);
		Assert.Equal("Resume", panel.largeScreenMessage.text);
		Assert.Equal(1f, panel.largeScreenMessage.alpha);
	}
}
