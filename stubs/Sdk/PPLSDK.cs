// Stand-in for the maker's in-house SDK: the PPLSDK facade (session, services, gold store). CYROTO is the same SDK under its newer name and forwards here.
using System;
using System.Collections.Generic;
using System.IO;
using Soomla.Store;
using UnityEngine;

/// <summary>
/// The SDK's entry point. The player starts as a guest; LoginHelper signs in to a local account and
/// nothing leaves the machine. The account id names the folder of the player's files: "guest" until
/// the player signs in, then the id from the environment variable GAME_ACCOUNT_ID (default
/// "local-player").
/// </summary>
public static class PPLSDK
{
    public const string AccountIdVariable = "GAME_ACCOUNT_ID";
    public const string DefaultAccountId = "local-player";
    public const string GuestId = "guest";
    const string SignedInKey = "PPLSDK.SignedIn";

    public static event Action<bool> OnServerLoginEvent;

    static readonly LocalBackendHandler backendHandler = new LocalBackendHandler();
    static readonly LocalFriendStore friendStore = new LocalFriendStore();
    static readonly LocalSocialHelper socialHelper = new LocalSocialHelper();
    static readonly LocalRequestCenter requestCenter = new LocalRequestCenter();
    static readonly LocalGiftManager giftManager = new LocalGiftManager();

    public static string AccountId
    {
        get
        {
            if (!IsLoggedIn)
                return GuestId;
            string id = Environment.GetEnvironmentVariable(AccountIdVariable);
            if (string.IsNullOrWhiteSpace(id))
                return DefaultAccountId;
            // The id is a folder name under the persistent data path.
            foreach (char c in Path.GetInvalidFileNameChars())
                id = id.Replace(c, '_');
            return id.Trim('.', ' ').Length == 0 ? DefaultAccountId : id;
        }
    }

    /// <summary>Kept in PlayerPrefs, so a signed-in player stays signed in on the next run.</summary>
    public static bool IsLoggedIn
    {
        get { return PlayerPrefs.GetInt(SignedInKey, 0) == 1; }
    }

    /// <summary>The local session never expires.</summary>
    public static bool IsLoggedInWithValidSession
    {
        get { return IsLoggedIn; }
    }

    public static string SocialUserId
    {
        get { return IsLoggedIn ? AccountId : string.Empty; }
    }

    public static string SocialName
    {
        get { return IsLoggedIn ? AccountId : string.Empty; }
    }

    /// <summary>There is no server.</summary>
    public static string HostName
    {
        get { return string.Empty; }
    }

    public static LocalBackendHandler BackendHandler { get { return backendHandler; } }
    public static LocalFriendStore FriendStore { get { return friendStore; } }
    public static LocalSocialHelper SocialHelper { get { return socialHelper; } }
    public static LocalRequestCenter RequestCenter { get { return requestCenter; } }
    public static LocalGiftManager GiftManager { get { return giftManager; } }

    internal static void SignIn()
    {
        PlayerPrefs.SetInt(SignedInKey, 1);
        PlayerPrefs.Save();
    }

    internal static void SignOut()
    {
        PlayerPrefs.SetInt(SignedInKey, 0);
        PlayerPrefs.Save();
    }

    internal static void RaiseServerLogin(bool success)
    {
        if (OnServerLoginEvent != null)
            OnServerLoginEvent(success);
    }

    public static class PPLSDKBundleData
    {
        public const string CoreVersion = "local";
    }

    /// <summary>
    /// The player's gold (see GoldMarket, which keeps it); this class is the static face callers use.
    /// </summary>
    public static class GoldStore
    {
        public delegate void GoldChangeHandler(int goldLeft);

        public static event GoldChangeHandler OnGoldChanged
        {
            add { GoldMarket.inst.OnGoldChanged += value; }
            remove { GoldMarket.inst.OnGoldChanged -= value; }
        }

        public static int GetGoldLeft()
        {
            return GoldMarket.inst.GetGoldLeft();
        }

        public static void GiveGold(int amount)
        {
            GoldMarket.inst.GiveGold(amount);
        }

        public static void BuyItem(string itemId, Action<int, string, string, double> onPurchased)
        {
            GoldMarket.inst.BuyItem(itemId, onPurchased);
        }

        public static MarketItem GetMarketItemForProductId(string productId)
        {
            return GoldMarket.inst.GetMarketItemForProductId(productId);
        }

        public static List<VirtualCurrencyPack> GetVirtualCurrencyPacks()
        {
            return GoldMarket.inst.GetVirtualCurrencyPacks();
        }
    }
}
