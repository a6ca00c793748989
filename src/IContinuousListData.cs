/// <summary>
/// An item of an IContinuousList's data list.
/// </summary>
public interface IContinuousListData
{
}
