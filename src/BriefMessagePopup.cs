/*
 * Shows a briefing bar whose text is chosen from the selected level's objective. After SHOWTIME
 * seconds it despawns itself, turns the game GUI back on and posts a CloseInforPopup message to
 * the game state.
 */
using UnityEngine;
using System.Collections;
using GameScenes;


public class BriefMessagePopup : BasePopup {
    /// <summary>
    /// Number of seconds the briefing stays up before it closes itself.
    /// </summary>
    public const float SHOWTIME = 3f;
    TextMesh text1;    
    public float ShowTime;
    /// <summary>
    /// Guards the closing steps in TerminateMeSelf so they run at most once.
    /// </summary>
    bool canSkip = false;

    void Start()
    {
        destroyAnimName = "BARtop-Out";
        node = transform.FindChild("Anim");
        text1 = node.FindChild("Text").GetComponent<TextMesh>();
        TALRORALevelData lv = (TALRORALevelData)LevelDataManager.GetSelectedLevelData();
        switch (lv.objective)
        {
            case TALRORALevelData.OBJECTIVE.DestroyGel:
                text1.text = Localization.T("InfoSandBriefing").ToUpper();
                break;
            case TALRORALevelData.OBJECTIVE.DropToBottom:
                text1.text = Localization.T("InfoBringDownBriefing").ToUpper();
                break;
            case TALRORALevelData.OBJECTIVE.DestroyCube:
            // Cube levels and multiple-goal levels share the order briefing text.
            case TALRORALevelData.OBJECTIVE.Multiple:
                text1.text = Localization.T("InfoOrderBriefing").ToUpper();
                break;
            case TALRORALevelData.OBJECTIVE.DefeatBoss:
                text1.text = Localization.res.InfoBossBriefing.ToUpper();
                break;
            case TALRORALevelData.OBJECTIVE.ReachScore:
                int score = UserProgressHandler.GetInstance().Controller.GetLevelHighScore(lv.id);
                // Shows the higher of the stored high score and the first score target, formatted
                // with group separators. For example, a high score of 12000 against a target of
                // 10000 shows 12000 grouped according to Localization.ci.
                string targetScore = score > lv.scoreTarget[0] ? score.ToString("N0", Localization.ci) : lv.scoreTarget[0].ToString("N0", Localization.ci);
                // Move-limited levels get the move wording, and any other constraint gets the time
                // wording.
                if (lv.constraint == TALRORALevelData.CONSTRAINT.MoveCount)                    
                    text1.text = Localization.T("InfoMoveScoreBriefing").Replace("{0}", targetScore).ToUpper();
                else
                    text1.text = Localization.T("InfoTimeScoreBriefing").Replace("{0}", targetScore).ToUpper();
                break;
        }
        StartCoroutine(TerminateMeSelf());
        canSkip = true;
    }

    IEnumerator TerminateMeSelf()
    {
        yield return new WaitForSeconds(SHOWTIME);
        if (canSkip)
        {
            canSkip = false;
            PopupInSceneManager.inst.DespawnPopup(this);
            GameScenes.GameSceneManager.inst.SetShowGUI(true);
            MessageData msg = new MessageData();
            // Addressed to the game state with no sender state, telling it that the info popup has
            // closed.
            msg.To = (int)SceneManager.SceneState.GameState;
            msg.From = (int)GameSceneManager.SceneState.Null;
            msg.EventType = (int)GameScenes.GameSceneManager.EventTypeGame.CloseInforPopup;
            SceneManager.inst.PushMessageData(msg);
        }
    }

    public override void Init(string param)
    {
        AudioManager.inst.PlaySound((int)COMMON_SOUNDS.MainPopUpIn);
    }
        
    public override void DespawnPopup()
    {
        base.DespawnPopup();
        AudioManager.inst.PlaySound((int)COMMON_SOUNDS.MainPopUpOut);
    }

    /// <summary>
    /// Returns true for every input; the popup closes only through the timer.
    /// </summary>
    public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
    {                
        return true;
    }
}
