/// <summary>
/// The eater minion's flip: it faces the cube it jumps at.
/// </summary>
public class EaterMinionFlipHelper : CubeFlipHelper
{
}
