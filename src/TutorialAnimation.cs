using UnityEngine;

/// <summary>
/// One guide a tutorial phase shows (an entry of TutorialPhase.ShowingObjectList), read from the
/// tutorial data. Popup and Sprite show the guide named by SpriteType at a corner of the screen
/// (ScreenPosition, moved by Prefab.Position); the other kinds show the guide named Prefab.Name at
/// Prefab.Position, read as Prefab.PositionType says, and PlayStateAnimationOnly only plays
/// StateName on a guide already shown.
/// </summary>
public class TutorialAnimation
{
	public TutorialAnimType AnimType;
	public TutorialAnimSpriteType SpriteType;
	public TutorialAnimPositionType ScreenPosition;
	public TutorialPrefabData Prefab = new TutorialPrefabData();
	/// <summary>
	/// Animator state the guide plays once placed; none when empty.
	/// </summary>
	public string StateName = string.Empty;
}
