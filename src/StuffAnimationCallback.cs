/*
 * Queues effect entries through AddData. When StrikeCallback runs, it forwards each queued entry,
 * in the order added, to SFXManager.TriggerOnStuffFxStrikeCallback and then empties the queue.
 */
using System.Collections.Generic;
using UnityEngine;

public class StuffAnimationCallback : MonoBehaviour {

    List<EffectData> datas;
    
    public void AddData( STUFF_FX_TYPE type, Vector2 positionInBoard, CubeType attachCubeType ) {
        // The list is created on first use; a StrikeCallback before any AddData returns without
        // doing anything.
        if (datas == null) {
            datas = new List<EffectData>();
        }
        EffectData data = new EffectData(type, positionInBoard, attachCubeType);
        datas.Add(data);
    }
	
    public void StrikeCallback() {
        if (datas == null) {
            return;
        }
        foreach (EffectData data in datas)
        {
            SFXManager.inst.TriggerOnStuffFxStrikeCallback( data.type, data.positionInBoard, data.attachCubeType);
        }
        // Clearing after the loop makes each entry fire once and leaves the same list ready for
        // later entries.
        Unbind();
    }

    void Unbind() {
        datas.Clear();
    }

    class EffectData {
        public STUFF_FX_TYPE type;
        public Vector2 positionInBoard;
        public CubeType attachCubeType;
        
        public EffectData(STUFF_FX_TYPE type, Vector2 positionInBoard, CubeType attachCubeType) {
            this.type = type;
            this.positionInBoard = positionInBoard;
            this.attachCubeType = attachCubeType;
        }
    }
}
