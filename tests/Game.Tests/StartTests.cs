/*
 * Checks that starting reaches the game with no menu panel open and that the engine log shows the
 * starting sequence played.
 */
using UnityEngine;
using Player;
using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void StartLoadsMenuThenMainAndPlayBringsTheGameIn()
	{
		StartToGame();
		Assert.NotNull(Levels.Game);
		Assert.Null(MainMenuManager.instance.currentPanel);
		Assert.Contains(Engine.Log, l => l.Contains("[Sequencer] Play StartingSequence"));
	}
}
