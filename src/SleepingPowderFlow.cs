/*
 * At resolve time, puts all shadow minions to sleep. If the board has a boss, it also makes the
 * boss skip its next attack and plays the boss sleeping effect at the boss position.
 */
using GameScenes;
using GameScenes.Data.Board;
using GameScenes.Utils.Board;
using UnityEngine;

public class SleepingPowderFlow : ItemFlow
{
    protected override void transitionToResolve(State fromState)
    {
        base.transitionToResolve(fromState);

        GameSceneManager.boardManager.SetShadowMinionsSleepState(true, STUFF_FX_TYPE.SleepingPowder);

        var boss = GameSceneManager.boardManager.GetBoss();
        // With no boss the method returns here, and exitDelay keeps whatever the base transition
        // set.
        if (boss == null)
        {
            return;
        }
        boss.SkipNextAttack();
		exitDelay = 0;

		var bossPos = boss.GetBossPosition();
        var t = SFXManager.inst.PlayBossSleepingFX((STUFF_FX_TYPE)item.SfxId, bossPos.x, bossPos.y, 0);
		SFXManager.inst.RegisterStuffFXTileData(t, (STUFF_FX_TYPE)item.SfxId, Vector3.zero);
		SFXManager.inst.SetupOnStuffFxStrikeCallBack(onSfxStrikeCallback);
    }

    /// <summary>
    /// Empty: the boss effect's strike causes no further change from this flow.
    /// </summary>
    protected void onSfxStrikeCallback(STUFF_FX_TYPE boosterType, Vector2 targetPositionInBoard, CubeType cubeType)
    {
    }
}
