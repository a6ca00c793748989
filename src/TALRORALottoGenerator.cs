/*
 * Decides a gate lotto from a persisted use count that lowers the win chance as it grows.
 */
using UnityEngine;
using System;

public class TALRORALottoGenerator : ILottoGenerator
{
    private int gateId;

    public TALRORALottoGenerator(int gateId)
    {
        this.gateId = gateId;
    }

    public bool GetLottoResult()
    {
        // Gate 10002 always wins without advancing the counter.
        if (gateId == 10002)
        {
            return true;
        }

        int lottoUseCount = PersistentStorage.GetInt("LottoUseCount");

        //Update PersistentStorage LottoUseCount
        PersistentStorage.SetInt("LottoUseCount", lottoUseCount + 1);

        // The fifth try, at count 4, always loses.
        if (lottoUseCount == 4)
        {
            return false;
        }

        // Count 0 gives 100, 3 gives 70, 5 gives 50, and 8 or more gives 20. The draw is 0 to 99
        // and the test is inclusive, so chance 20 wins on 21 values.
        int chance = lottoUseCount > 7 ? 20 : 100 - (10 * lottoUseCount);
        int randNum = UnityEngine.Random.Range(0, 100);

        Debug.Log("LottoUseCount :" + lottoUseCount + " Chance :" + chance + " RandonNumber :" + randNum + " Result :" + (randNum <= chance));

        return (randNum <= chance);
    }

    /// <summary>
    /// Debug builds wait 0.01 hours, other builds 8.
    /// </summary>
    public double WaitingTimeInHour()
    {
        if (Debug.isDebugBuild)
        {
            return 0.01;
        }

        return 8;
    }
}
