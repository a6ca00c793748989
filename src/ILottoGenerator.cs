/*
 * Contract for drawing a true-or-false lotto result and reporting a waiting time in hours.
 */
#region ILottoGenerator Derivative & Module
public interface ILottoGenerator
{
    bool GetLottoResult();
    double WaitingTimeInHour();
}
#endregion
