using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in and the game's singletons are static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Boots the program as the start program does, with a fresh data folder; disposing ends the run.
/// </summary>
public sealed class TestGame : IDisposable
{
	public readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

	public static TestGame Boot()
	{
		TestGame game = new TestGame();
		game.Restart();
		return game;
	}

	/// <summary>Ends the run and boots again on the same data folder, as a new session would.</summary>
	public void Restart()
	{
		Host.PersistentDataPath = DataPath;
		Host.Reset();
		// What a new process would not carry over from the last run in memory.
		UserItemHandler.GetInstance().Controller.IsJustPassLevel = false;
		LevelDataManager.ClearSelectedLevleData();
		LevelSelect.approachMapType = LevelSelect.ApproachMapType.None;
		Main.IsGoToBriefPopupExist = false;
		Start.Program.Boot();
		Host.Run(1f);
	}

	public void Dispose()
	{
		Host.Reset();
		if (Directory.Exists(DataPath))
		{
			Directory.Delete(DataPath, true);
		}
	}
}
