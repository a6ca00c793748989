/// <summary>
/// One row of PanCameraSequenceData.xml: when LevelIdToPanCamera is reached, the map camera pans to
/// node "Chapter&lt;TargetChapterNode&gt;/Level&lt;TargetLevelNode&gt;" and the map waits WaitTime
/// seconds.
/// </summary>
public class PanCameraSequenceData
{
	public int LevelIdToPanCamera;
	public int TargetChapterNode;
	public int TargetLevelNode;
	public float WaitTime;
}
