/// <summary>
/// Node ids of the map: levels count up from 1, gates are numbered from 10000 up.
/// </summary>
public static class UserProgress
{
	public const int GATE_ID_START = 10000;

	public static bool IsGateLevel(int nodeId)
	{
		return nodeId >= GATE_ID_START;
	}
}
