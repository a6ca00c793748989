/*
 * Starts the game two ways and checks its first scene and its exit question. The first test boots
 * in this process through Host with a fresh temporary data folder; the second runs Start.dll as a
 * child process, writes commands to its standard input and reads its output until it exits. Each
 * test deletes its data folder in finally.
 */
using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void BootsTheFirstScene()
	{
		string data = Path.Combine(Path.GetTempPath(), "start-test-" + Guid.NewGuid().ToString("N"));
		Host.PersistentDataPath = data;
		Host.Reset();
		try
		{
			Start.Program.Boot();
			Host.Run(1f);

			Assert.True(SceneManager.inst != null);
			Assert.True(Main.inst != null);
			Assert.NotNull(SceneStateManager.OutputMessageList);
			Assert.Equal("LevelSelect1", SceneManager.inst.currentSceneName);
		}
		finally
		{
			Host.Reset();
			if (Directory.Exists(data))
			{
				Directory.Delete(data, true);
			}
		}
	}

	/// <summary>
	/// The map's exit question through the start program itself, since OK ends the process: Cancel
	/// leaves the map, which asks again at the next back key; OK starts the local notifications and ends.
	/// </summary>
	[Fact]
	public void TheExitAlertIsAnsweredByTheAlertCommand()
	{
		string data = Path.Combine(Path.GetTempPath(), "start-test-" + Guid.NewGuid().ToString("N"));
		ProcessStartInfo info = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true };
		info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Start.dll"));
		info.ArgumentList.Add("--data");
		info.ArgumentList.Add(data);
		try
		{
			using (Process start = Process.Start(info))
			{
				start.StandardInput.Write("wait 3\nkey Escape\nalert Cancel\nkey Escape\nalert OK\ndump\n");
				// Closing input ends the command stream, so ReadToEnd returns once the process
				// closes its output; reading everything before WaitForExit keeps a full pipe from
				// stalling it.
				start.StandardInput.Close();
				string output = start.StandardOutput.ReadToEnd();
				Assert.True(start.WaitForExit(60000));

				string alert = "Alert: Warning: Do you want to exit the game? [OK] [Cancel]";
				// Split yields one more piece than matches: two alerts give three pieces, one per
				// Escape.
				Assert.Equal(2, output.Split(alert).Length - 1);
				Assert.Contains("StartLocalNotification() Id: 1", output);
				// The dump command comes after OK, so no scene object in the output shows the
				// process ended first.
				Assert.DoesNotContain("Main Camera", output);
			}
		}
		finally
		{
			if (Directory.Exists(data))
			{
				Directory.Delete(data, true);
			}
		}
	}
}
