/*
 * Shows how-to-play instructions. The close and OK buttons behave the same: each despawns the
 * popup and pushes a GoToHomeScreen message addressed to the level-select scene from the game
 * scene. It loads no scene itself, so the pushed message reaches its target only when some other
 * code loads the level-select scene.
 */
using UnityEngine;
using TALLANOR;

using UnityEngine.UI;

public class HowToPlayPopup : SnapCenterPopup
{
    public TALLANOR.Button2D ButtonOk;
    public TALLANOR.Button2D buttonClose;


    // Use this for initialization
    public override void Start()
    {
        base.Start();

        toShow = true;
    }

    public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
    {
        // The close button is checked first, so OK sees no input once close has claimed it.
        if (buttonClose != null && buttonClose.ProcessInput(pressed, hold, released, ray))
        {
            PopupInSceneManager.inst.DespawnPopup(this, false, false);
            MessageData messageData = new MessageData()
            {
                To = MessageData.PassingClassType.LEVEL_SELECT,
                From = MessageData.PassingClassType.GAME_SCENE,
                EventType = MessageData.GameSceneDataEvent.GoToHomeScreen
            };
            SceneManager.inst.PushMessageData(messageData);
            return true;
        }

        if (ButtonOk != null && ButtonOk.ProcessInput(pressed, hold, released, ray))
        {
            PopupInSceneManager.inst.DespawnPopup(this, false, false);
            MessageData messageData = new MessageData()
            {
                To = MessageData.PassingClassType.LEVEL_SELECT,
                From = MessageData.PassingClassType.GAME_SCENE,
                EventType = MessageData.GameSceneDataEvent.GoToHomeScreen
            };
            SceneManager.inst.PushMessageData(messageData);
            return true;
        }

        return false;
    }
}
