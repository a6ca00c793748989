/*
 * Contract for a scrolling list view over items of one IContinuousListData type. It is set up with
 * a data list and start index, then refreshed, updated per item or cleared.
 */
using System.Collections.Generic;

public interface IContinuousList<TData> where TData : IContinuousListData
{
    void InitView(List<TData> inDataList, int inStartIndex = 0);
    float GetNormalizedScrollMomentum();
    void UpdateData(TData updatedData);
    void SetStartIndex(int inStartIndex);
    void SetInitData(List<TData> inDataList);
    void RefreshView(int startFromIndex = -1);
    void Clear();
    void RunVisibilityCheck(int itemNumber);
}
