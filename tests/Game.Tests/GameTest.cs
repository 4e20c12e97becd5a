// Shared set-up for the tests: a clean engine, a PlayerPrefs folder of the test's own, and the Player's levels.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using Player;

public abstract class GameTest : IDisposable
{
	protected readonly string prefsDir;

	protected GameTest()
	{
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		prefsDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		string obbDir = Path.Combine(prefsDir, "obb");
		Directory.CreateDirectory(obbDir);
		File.WriteAllText(Path.Combine(obbDir, "main.obb"), "");
		Environment.SetEnvironmentVariable("PLAYERPREFS_DIR", prefsDir);
		Environment.SetEnvironmentVariable("OBB_DIR", obbDir);
		Levels.ExtendMain = null;
		Engine.Reset();
		Levels.RegisterAll();
	}

	public void Dispose()
	{
		Levels.ExtendMain = null;
		Engine.Reset();
		Directory.Delete(prefsDir, true);
	}

	/// <summary>Runs frames of the Player's length for that long.</summary>
	protected static void Wait(float in_seconds)
	{
		Program.Frames(Mathf.Max(1, Mathf.RoundToInt(in_seconds / Levels.FrameTime)));
	}

	/// <summary>Starts as the Player does and waits until the main menu's buttons have faded in.</summary>
	protected static void StartToMainMenu()
	{
		Application.LoadLevel(0);
		Wait(8f);
	}

	/// <summary>From the main menu, presses play and waits for the game to come in.</summary>
	protected static void StartToGame()
	{
		StartToMainMenu();
		Program.Command("press PlayButton");
		Wait(2f);
	}
}
