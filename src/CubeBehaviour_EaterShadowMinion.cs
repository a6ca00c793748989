/*
 * Resets a cube variant by snapshotting the local transform and active state of a configured list
 * of objects. It then restores that snapshot on every spawn and despawn instead of applying the
 * base cube's fixed reset values.
 */
using System.Collections.Generic;
using UnityEngine;

public class CubeBehaviour_EaterShadowMinion : CubeBehaviour {

    [SerializeField] Transform[] objects;

    struct CacheTransform {
        public Vector3 position;
        public Vector3 rotation;
        public Vector3 scale;
        public bool active;
    };

    List<CacheTransform> objectsCache;

    /// <summary>
    /// Overrides Start without calling the base, so only the shadow minion is looked up and the
    /// base cube's renderers stay unset.
    /// </summary>
    protected override void Start()
    {
        shadowMinion = transform.GetComponent<ShadowMinionBehaviour>();
        // The snapshot is taken once, by whichever of Start or ResetCube runs first, and records
        // the objects as they are at that moment.
        if (objectsCache == null) {
            GenerateCacheReference();
        }
    }

    void GenerateCacheReference() {
        objectsCache = new List<CacheTransform>();
        for (int i = 0; i < objects.Length; i++) {
            CacheTransform o;
            o.position = objects[i].localPosition;
            o.rotation = objects[i].localEulerAngles;
            o.scale = objects[i].localScale;
            o.active = objects[i].gameObject.activeSelf;

            objectsCache.Add(o);
            Debug.Log(objects[i].name + "," + o.position + "," + o.rotation + "," + o.scale + "," + o.active);
        }
    }

    void TransferObjectInitialData() {
        // Restores by index, so objects and objectsCache must keep the same order and length.
        for (int i = 0; i < objects.Length; i++) {
            objects[i].localPosition = objectsCache[i].position;
            objects[i].localEulerAngles = objectsCache[i].rotation;
            objects[i].localScale = objectsCache[i].scale;
            objects[i].gameObject.SetActive(objectsCache[i].active);
        }
    }

    protected override void ResetCube()
    {
        if (objectsCache == null) {
            GenerateCacheReference();
        }

        TransferObjectInitialData();

        if (shadowMinion != null) {
            for (int i = 0; i < 2; i++) {
                shadowMinion.WakeUpMinion();
            }
        }
    }
}
