/*
 * Shows a bonus banner that plays an entry sound and despawns itself through PopupInSceneManager
 * after ShowTime seconds. It reports finished once the nested BGAnimation/BGAnim clip stops.
 */
using UnityEngine;
using System.Collections;


public class BonusMessagePopup : BasePopup {
    tk2dTextMesh text1;
    public float ShowTime;

    void Start()
    {
        destroyAnimName = "BONUSscaleOut";
        node = transform.FindChild("Anim");
        // This is set before the coroutine starts, so any inspector value is replaced by 5
        // seconds.
        ShowTime = 5f;
        AudioManager.inst.PlaySound((int)GAMEPLAY_SOUNDS.BonusIn);
        
        StartCoroutine(TerminateMeSelf());
    }

    public override void Init(string param)
    {
        AudioManager.inst.PlaySound((int)GAMEPLAY_SOUNDS.BonusIn);
    }

    IEnumerator TerminateMeSelf()
    {
        yield return new WaitForSeconds(ShowTime);        
        AudioManager.inst.PlaySound((int)GAMEPLAY_SOUNDS.BonusOut);
        PopupInSceneManager.inst.DespawnPopup(this);

    }

    public override void DespawnPopup()
    {
        // Sets toDestroy so that BasePopup.Update runs the ToDestroyList phase.
        toDestroy = true;
        base.DespawnPopup();        
        AudioManager.inst.PlaySound((int)GAMEPLAY_SOUNDS.BonusOut);
    }

    public override bool IsFinishedDestroy()
    {
        if (!node)
            return true;
        return !node.FindChild("BGAnimation/BGAnim").animation.isPlaying;
    }
}
