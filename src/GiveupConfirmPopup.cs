/*
 * Asks the player to confirm giving up the current level. No closes the popup and resumes the
 * game. Yes sends a Quit message to the level-select scene, records failure analytics, saves
 * collective data and loads "LevelSelect". The analytics read the current level, board completion,
 * high score and equipped rechargeable items from the game scene before it is left.
 */
using System;
using GameScenes;
using UnityEngine;

public class GiveupConfirmPopup : SnapCenterPopup
{

    public TALLANOR.Button2D ButtonYes;
    public TALLANOR.Button2D ButtonNo;

    public override void Init(String param)
    {
        base.Init(param);
    }

    // Use this for initialization
    public override void Start()
    {
        base.Start();

        toShow = true;
        AudioManager.inst.PlaySound(SfxType.Popup_SummaryPanelWin, 0);
    }

    public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
    {
        if (ButtonNo != null && ButtonNo.ProcessInput(pressed, hold, released, ray))
        {
            PopupInSceneManager.inst.DespawnPopup (this, false, false);
            AudioManager.inst.PlaySound (SfxType.Popup_SummaryPanelLost, 0);

            // Resumes the game paused while the popup was open.
            GameSceneManager.inst.Resume();
            return true;
        }

        if (ButtonYes != null && ButtonYes.ProcessInput(pressed, hold, released, ray))
        {
            // Cleared before the scene load starts.
            SceneStateManager.IsLoading = false;
            var messageData = new MessageData()
            {
                To = MessageData.PassingClassType.LEVEL_SELECT,
                From = MessageData.PassingClassType.GAME_SCENE,
                EventType = MessageData.GameSceneDataEvent.Quit
            };
            // The Quit message is pushed before LoadScene, so the level-select scene finds it when
            // it loads.
            SceneManager.inst.PushMessageData (messageData);

            // Analytics run while GameSceneManager still holds the level data, and the collective
            // data is saved after all events are queued.
            sendAnalyticData ();

            CollectiveManager.SaveCollectiveData();
            SceneManager.inst.LoadScene("LevelSelect", isHolding: true, isRealMaterial: true);

			AudioManager.inst.PlaySound (SfxType.Popup_SummaryPanelLost, 0);
            return true;
        }
        return false;
    }

    private void sendAnalyticData()
    {
        CollectiveManager.SendEventMessage (CollectiveEventDefinition.EventDataType.TotalTimeFailed, GameSceneManager.inst.CurrentLevelData.id.ToString (), 1, false);

        // A quit counts as near-win when the board is more than 93% complete; for example, 0.95
        // qualifies but 0.93 does not.
        if (GameSceneManager.CurrentBoardManager.GetPercentageOfCompletion () > 0.93f) {
            CollectiveManager.SendEventMessage (CollectiveEventDefinition.EventDataType.TotalTimeFailedNearWin, GameSceneManager.inst.CurrentLevelData.id.ToString (), 1, false);
        }

        // A high score of 0 counts as failing before a first win, and any other value goes to
        // LevelFailedExceptQuit.
        if (GameSceneManager.CurrentHiScore == 0) {
            CollectiveManager.SendEventMessage (CollectiveEventDefinition.EventDataType.TotalTimeFailedBeforeFirstWin, GameSceneManager.inst.CurrentLevelData.id.ToString (), 1, false);
        } else {
            CollectiveManager.SendEventMessage (CollectiveEventDefinition.EventDataType.LevelFailedExceptQuit, GameSceneManager.inst.CurrentLevelData.id.ToString (), 1, false);
        }

        CollectiveManager.SendEventMessage (CollectiveEventDefinition.EventDataType.TotalTimeFailedQuit, GameSceneManager.inst.CurrentLevelData.id.ToString (), 1, false);
        // This event is keyed by the level's objective, not by its id.
        CollectiveManager.SendEventMessage (CollectiveEventDefinition.EventDataType.LevelFail, GameSceneManager.inst.CurrentLevelData.objective.ToString (), 1, false);

        var rechargable = InventoryManager.Instance.PlayerInventory.RechargableItems();
        // Only the first equipped rechargeable item is reported, because the loop breaks after it.
        foreach (var poweup in rechargable)
        {
            if (poweup.IsEquipped)
            {
                CollectiveManager.SendEventMessage (CollectiveEventDefinition.EventDataType.FailedWithStickEquipped, poweup.Id, 1, false);
                break;
            }
        }

        GameSceneManager.inst.DefineLevelConcludeAnalyticDetail();
    }
}
