using UnityEngine;

/// <summary>
/// The fog over the locked part of a world map ("Map/Fog"): its x scale for each chapter reached,
/// ScaleXByChapter[0] for chapter 1. Chapters past the end of the list keep the last value.
/// </summary>
public class LevelSelectFogScaler : MonoBehaviour
{
	public float[] ScaleXByChapter = new float[0];

	/// <summary>The fog's x scale once chapterId is reached; its present scale when no list is set.</summary>
	public float GetScaleXByChapter(int chapterId)
	{
		if (ScaleXByChapter == null || ScaleXByChapter.Length == 0)
		{
			return transform.localScale.x;
		}
		return ScaleXByChapter[Mathf.Clamp(chapterId - 1, 0, ScaleXByChapter.Length - 1)];
	}
}
