// Stand-in for the maker's in-house SDK: the CYROTO facade, the same SDK as PPLSDK under its newer name; every member forwards to PPLSDK's.
using System;

public static class CYROTO
{
    public static event Action<bool> OnServerLoginEvent
    {
        add { PPLSDK.OnServerLoginEvent += value; }
        remove { PPLSDK.OnServerLoginEvent -= value; }
    }

    public static bool IsLoggedIn { get { return PPLSDK.IsLoggedIn; } }
    public static bool IsLoggedInWithValidSession { get { return PPLSDK.IsLoggedInWithValidSession; } }
    public static string AccountId { get { return PPLSDK.AccountId; } }

    public static GoldMarket GoldStore { get { return GoldMarket.inst; } }
    public static LocalRequestCenter RequestCenter { get { return PPLSDK.RequestCenter; } }
    public static LocalGiftManager GiftManager { get { return PPLSDK.GiftManager; } }
}
