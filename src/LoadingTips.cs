/*
 * Cycles loading-screen tips: after delayBeforeFirstTip seconds it spawns one tip prefab, then
 * replaces it with another every tipsDisplayDuration seconds. Update ages a per-prefab timer and
 * counts down to the next spawn, SpawnNewTip instantiates and places the tip and destroys the
 * previous one, and GetNextTip picks the prefab that has gone longest unshown and resets its
 * timer.
 */
using UnityEngine;

public class LoadingTips : MonoBehaviour {

  public float tipsDisplayDuration = 3f;
  public float delayBeforeFirstTip = 0.3f;
  public Transform[] tipPrefabs;
  public Vector3 tipsPosition;
  public Transform tipsParent;

  private Transform currentTip;
  private float nextTipDelay;
  /// <summary>
  /// Seconds each prefab has gone unshown, indexed like tipPrefabs; Start allocates it only when
  /// there is at least one prefab.
  /// </summary>
  private float[] secondsSinceLastShown;

  void Start() {
    this.nextTipDelay = this.delayBeforeFirstTip;
    if (this.tipPrefabs.Length > 0) {
      this.secondsSinceLastShown = new float[this.tipPrefabs.Length];

      for (int i = 0; i < this.secondsSinceLastShown.Length; i++) {
        // Random starting ages up to one second decide the first pick, so the first tip shown does
        // not follow array order.
        this.secondsSinceLastShown[i] = Random.Range(0f, 1f);
      }
    }
  }

  void Update() {
    if (this.tipPrefabs == null || this.tipPrefabs.Length < 1) {
      return;
    }

    for (int i = 0; i < this.secondsSinceLastShown.Length; i++) {
      this.secondsSinceLastShown[i] += Time.deltaTime;
    }

    this.nextTipDelay -= Time.deltaTime;
    if (!(this.nextTipDelay <= 0f)) {
      return;
    }

    this.SpawnNewTip();
    // Adding instead of assigning keeps the overshoot, so the interval stays steady: a delay of
    // -0.02 with a 3 second duration becomes 2.98.
    this.nextTipDelay += this.tipsDisplayDuration;
  }

  private void SpawnNewTip() {
    Transform newTip = Instantiate(this.GetNextTip(), this.tipsPosition, Quaternion.identity) as Transform;
    if ((this.tipsParent) != null) {
      newTip.parent = this.tipsParent;
      newTip.localPosition = this.tipsPosition;
      newTip.localScale = Vector3.one;
    } else {
      newTip.position = this.tipsPosition;
      newTip.localScale = Vector3.one;
    }
    if (this.currentTip) {
      Destroy(this.currentTip.gameObject);
    }
    this.currentTip = newTip;
  }

  private Transform GetNextTip() {
    int bestIndex = 0;
    float mostMissedSeconds = 0f;
    for (int i = 0; i < this.secondsSinceLastShown.Length; i++) {
      // Using >= means that on equal timers the later index wins.
      if (this.secondsSinceLastShown[i] >= mostMissedSeconds) {
        mostMissedSeconds = this.secondsSinceLastShown[i];
        bestIndex = i;
      }
    }
    this.secondsSinceLastShown[bestIndex] = 0f;
    return this.tipPrefabs[bestIndex];
  }

}
