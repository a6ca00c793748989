/// <summary>
/// State of the search that can open the gate the player stands at (see UserProgressController).
/// </summary>
public class LottoResult
{
	public enum LottoStatus
	{
		None,
		Waiting,
		Finished
	}

	public LottoStatus Status { get; private set; }

	public LottoResult(LottoStatus status)
	{
		Status = status;
	}
}
