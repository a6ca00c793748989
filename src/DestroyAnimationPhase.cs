/*
 * Base tutorial phase plus one field, PrefabToDestroy, empty by default.
 */
using UnityEngine;

public class DestroyAnimationPhase : TutorialPhase
{
    public string PrefabToDestroy = string.Empty;
}
