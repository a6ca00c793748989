/// <summary>
/// One row of ComebackSequenceData.xml: where the game goes on coming back while LevelID is the
/// furthest level unlocked.
/// </summary>
public class ComebackSequenceData
{
	public int LevelID;
	public ComebackSequenceTo GotoSequence;
}
