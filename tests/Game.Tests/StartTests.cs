using System;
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
}
