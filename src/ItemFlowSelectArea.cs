/*
 * Shared base for flows that hit several tiles at once. It keeps waitCount, the number of strikes
 * still expected from effects. Subclasses strike tiles on entering Resolve, raising waitCount.
 * Each effect callback lowers it, and Resolve ends, spending the item and unbinding effect
 * callbacks, as soon as the count is zero. An effect can be shared by several tiles (isOneForAll)
 * or played per tile, optionally after a random delay.
 */
using UnityEngine;
using GameScenes;
using GameScenes.Utils.Board;
using GameScenes.Data.Board;
using GameScenes.Data;
using GameScenes.Data.GameObject.Cubes;

public class ItemFlowSelectArea : ItemFlow
{
    protected int       waitCount;

    protected virtual bool  isOneForAll { get { return false; } }
    protected virtual bool  enableSfxDelay { get { return false; } }
    protected virtual float minSfxDelay { get { return 0f; } }
    protected virtual float maxSfxDelay { get { return 0f; } }

    /// <summary>
    /// Default rule for whether a tile takes part in a strike: any normal board tile, whatever it
    /// holds.
    /// </summary>
    protected virtual bool canBeStriked(GameTile<GenericBoardTileData> gameTile)
    {
        return gameTile.UserData is NormalBoardTile;
    }

    protected override GameFlow.State updateActivate()
    {
        var result      = base.updateActivate();
        // An exitDelay of float.MaxValue keeps the inherited countdown from ever reaching zero, so
        // only waitCount ends Resolve.
        exitDelay       = float.MaxValue;
        waitCount       = 0;

        return result;
    }

    protected override GameFlow.State updateResolve()
    {
        // The base call still returns the Resolve state here, because exitDelay stays positive,
        // and waitCount alone then decides.
        GameFlow.State result   = base.updateResolve();
        if (waitCount == 0)
            result = null;

        if (result == null)
        {
            DischargeOrConsumeItem();
            SFXManager.inst.UnbindAllCallBack();
        }

        return result;
    }

    /// <summary>
    /// Strikes the tile that owns the effect. In one-for-all mode the effect is played even on a
    /// tile that cannot be struck, but then it is not registered to strike that tile and waitCount
    /// is not raised.
    /// </summary>
    protected Transform strikeTile(GameTile<GenericBoardTileData> gameTile)
    {
        Transform   result  = null;
        bool        strike  = canBeStriked(gameTile);

        if (isOneForAll || strike)
        {
            result  = PlayStrikeSfx(gameTile, strike);

            if (strike)
                ++waitCount;
        }

        return result;
    }


    /// <summary>
    /// Strikes a follower tile; in one-for-all mode it is registered on the leader's effect instead
    /// of getting its own.
    /// </summary>
    protected void strikeTile(GameTile<GenericBoardTileData> gameTile, Transform sfxObj)
    {
        if (!canBeStriked(gameTile))
            return;

        if (isOneForAll)
            RegisterCubeToSfx(gameTile, sfxObj);
        else
            PlayStrikeSfx(gameTile);

        ++waitCount;
    }

    protected virtual void onSfxStrikeCallback(STUFF_FX_TYPE boosterType, Vector2 targetPositionInBoard, CubeType cubeType)
    {
        --waitCount;
    }

    /// <summary>
    /// With a random delay the effect is started later and null is returned, so callers get no
    /// effect object to share.
    /// </summary>
    protected virtual Transform PlayStrikeSfx(GameTile<GenericBoardTileData> gameTile, bool registerOnStrike = true)
    {
        if (!enableSfxDelay)
            return SFXManager.inst.PlayStuffFX((STUFF_FX_TYPE)item.SfxId, gameTile, registerOnStrike);

        float delay             = UnityEngine.Random.Range(minSfxDelay, maxSfxDelay);
        SFXManager.inst.PlayStuffFX((STUFF_FX_TYPE)item.SfxId, gameTile, delay, registerOnStrike);

        return null;
    }

    protected virtual void RegisterCubeToSfx(GameTile<GenericBoardTileData> gameTile, Transform sfx)
    {
        SFXManager.inst.RegisterStuffFXTileData(sfx, (STUFF_FX_TYPE)item.SfxId, new Vector2(gameTile.X, gameTile.Y), CubeType.None);
    }
}
