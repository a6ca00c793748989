/*
 * Checks the static scene state machine: its history when stepping back, and what it posts for the
 * back key. The first test runs on the bare state; the other two run in a booted session and read
 * the messages it queues.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static SceneStateManager;

public class SceneStateTests
{
	[Fact]
	public void BackStepSkipsARepeatedScene()
	{
		Init();
		ResetSceneState();
		SetCurrentSceneState(SceneStateType.AdventureScene);
		SetCurrentSceneState(SceneStateType.BriefingScene);
		SetCurrentSceneState(SceneStateType.BriefingScene);

		// A scene set twice in a row counts once in the history, so one step back lands on the
		// adventure scene.
		SwitchToPreviousScene();

		Assert.Equal(SceneStateType.AdventureScene, CurrentScene);
	}

	[Fact]
	public void BackKeyInPlayAsksOnceToGiveUp()
	{
		using (TestGame.Boot())
		{
			SetCurrentSceneState(SceneStateType.GamePlayScene);
			Host.Key(KeyCode.Escape);
			// Two presses must still queue only one give-up popup.
			Host.Key(KeyCode.Escape);
			Host.Run(0.2f);

			List<MessageData> messages = GetMessageDataListFromDestination((int)MessageDestination.GamePlayScene);
			MessageData message = Assert.Single(messages);
			Assert.Equal((int)SceneEvent.Open, message.EventType);
			Assert.Equal(SceneStateType.GiveupComfirmPopup, message.Data[0]);
		}
	}

	[Fact]
	public void IdleIgnoresTheBackKey()
	{
		using (TestGame.Boot())
		{
			SetCurrentSceneState(SceneStateType.Idle);
			Host.Key(KeyCode.Escape);
			Host.Run(0.2f);

			// While idle, the back key must post no message at all.
			Assert.Empty(OutputMessageList);
		}
	}
}
