/*
 * Defines Channel as bit flags, so several channels combine into one value; None is zero.
 */
using System;
using UnityEngine;


[Flags]
public enum Channel
{
    None = 0,
    InternetChecker = 1 << 0,
    NextScreen = 1 << 1,
    GoldTransactionSyncWorker = 1 << 2,
    NotificationManager = 1 << 3,
    PPLSDKCallbacks = 1 << 4,
    Errors = 1 << 5
}
