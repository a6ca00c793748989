// Stand-in for the maker's in-house SDK: the gold store (balance, spending, rewards, gold packs bought through Soomla), its reward manager and gold sync controller.
using System;
using System.Collections.Generic;
using Soomla.Store;

/// <summary>
/// Keeps the player's gold balance, saved per account in the user file "&lt;AccountId&gt;/GoldStore.xml"
/// under the persistent data path. Gold packs are bought for real money through the Soomla store,
/// which answers unpaid unless a test sets SoomlaStore.TestAnswer; a paid pack credits its gold.
/// </summary>
public class GoldMarket : IGoldMarket
{
    public static readonly GoldMarket inst = new GoldMarket();

    public class Balance
    {
        public int Gold;
    }

    class GoldItem : IGoldItem
    {
        public double Price { get; set; }
        public string ProductId { get; set; }
        public string OrderId { get; set; }
        public int CurrencyAmount { get; set; }
    }

    public event PPLSDK.GoldStore.GoldChangeHandler OnGoldChanged;

    readonly RewardManager rewardManager;
    GoldSyncController goldSyncController = new GoldSyncController();

    Action onInitialized;
    Action<IGoldItem> onPurchase;
    Action onCancelPurchase;
    bool listening;

    string pendingItemId;
    Action<int, string, string, double> pendingCallback;

    readonly AccountFile<Balance> balance = new AccountFile<Balance>("GoldStore.xml");

    GoldMarket()
    {
        rewardManager = new RewardManager(this);
        Listen(true);
    }

    public RewardManager RewardManager { get { return rewardManager; } }
    public GoldSyncController GoldSyncController { get { return goldSyncController; } }

    Balance Current
    {
        get { return balance.Data; }
    }

    public int GetGoldLeft()
    {
        return Current.Gold;
    }

    public void GiveGold(int amount)
    {
        if (amount <= 0)
            return;
        Current.Gold += amount;
        Changed();
    }

    /// <summary>Refuses, and changes nothing, when the balance is short.</summary>
    public bool SpendGold(int amount)
    {
        if (amount < 0 || Current.Gold < amount)
            return false;
        Current.Gold -= amount;
        Changed();
        return true;
    }

    void Changed()
    {
        balance.Save();
        if (OnGoldChanged != null)
            OnGoldChanged(Current.Gold);
    }

    public void Initialize(IStoreAssets storeAssets, GoldSyncController goldSyncController)
    {
        if (goldSyncController != null)
            this.goldSyncController = goldSyncController;
        Listen(true);
        SoomlaStore.Initialize(storeAssets);
    }

    public void BuyItem(string itemId)
    {
        BuyItem(itemId, null);
    }

    /// <summary>
    /// Buys a gold pack. When the market answers paid, the pack's gold is credited and onPurchased
    /// gets the amount, order id, product id and price; otherwise the cancel handlers run.
    /// </summary>
    public void BuyItem(string itemId, Action<int, string, string, double> onPurchased)
    {
        pendingItemId = itemId;
        pendingCallback = onPurchased;
        try
        {
            StoreInventory.BuyItem(itemId);
        }
        catch (Exception e) when (e is VirtualItemNotFoundException || e is NotSupportedException)
        {
            // Not a pack of the store's catalogue, or the store is not initialised yet.
            Cancelled();
        }
    }

    public void AddOnInitialized(Action func) { onInitialized += func; }
    public void RemoveOnInitialized(Action func) { onInitialized -= func; }
    public void AddOnPurchase(Action<IGoldItem> func) { onPurchase += func; }
    public void RemoveOnPurchase(Action<IGoldItem> func) { onPurchase -= func; }
    public void AddOnCancelPurchase(Action func) { onCancelPurchase += func; }
    public void RemoveOnCancelPurchase(Action func) { onCancelPurchase -= func; }

    public MarketItem GetMarketItemForProductId(string productId)
    {
        foreach (VirtualCurrencyPack pack in StoreInfo.CurrencyPacks)
        {
            var market = pack.PurchaseType as PurchaseWithMarket;
            if (market != null && market.MarketItem.ProductId == productId)
                return market.MarketItem;
        }
        return null;
    }

    /// <summary>Empty until the store is initialised.</summary>
    public List<VirtualCurrencyPack> GetVirtualCurrencyPacks()
    {
        return new List<VirtualCurrencyPack>(StoreInfo.CurrencyPacks);
    }

    public void Destroy()
    {
        Listen(false);
    }

    void Listen(bool on)
    {
        if (on == listening)
            return;
        listening = on;
        if (on)
        {
            StoreEvents.OnSoomlaStoreInitialized += StoreInitialized;
            StoreEvents.OnMarketPurchase += MarketPurchase;
            StoreEvents.OnMarketPurchaseCancelled += MarketPurchaseCancelled;
            StoreEvents.OnUnexpectedStoreError += StoreError;
        }
        else
        {
            StoreEvents.OnSoomlaStoreInitialized -= StoreInitialized;
            StoreEvents.OnMarketPurchase -= MarketPurchase;
            StoreEvents.OnMarketPurchaseCancelled -= MarketPurchaseCancelled;
            StoreEvents.OnUnexpectedStoreError -= StoreError;
        }
    }

    void StoreInitialized()
    {
        if (onInitialized != null)
            onInitialized();
    }

    void MarketPurchase(PurchasableVirtualItem item, string payload, Dictionary<string, string> extra)
    {
        var pack = item as VirtualCurrencyPack;
        if (pack == null)
            return;
        var market = (PurchaseWithMarket)pack.PurchaseType;
        string orderId;
        if (extra == null || !extra.TryGetValue("orderId", out orderId))
            orderId = string.Empty;

        GiveGold(pack.CurrencyAmount);

        var callback = pack.ItemId == pendingItemId ? pendingCallback : null;
        pendingItemId = null;
        pendingCallback = null;
        if (callback != null)
            callback(pack.CurrencyAmount, orderId, market.MarketItem.ProductId, market.MarketItem.Price);
        if (onPurchase != null)
            onPurchase(new GoldItem { Price = market.MarketItem.Price, ProductId = market.MarketItem.ProductId, OrderId = orderId, CurrencyAmount = pack.CurrencyAmount });
    }

    void MarketPurchaseCancelled(PurchasableVirtualItem item)
    {
        Cancelled();
    }

    void StoreError(int errorCode)
    {
        Cancelled();
    }

    void Cancelled()
    {
        pendingItemId = null;
        pendingCallback = null;
        if (onCancelPurchase != null)
            onCancelPurchase();
    }
}

/// <summary>
/// Gold rewards named by a key that ends in the gold amount ("smelt4", "chest3"). The data argument
/// is the server's; offline it is not used.
/// </summary>
public class RewardManager
{
    readonly GoldMarket market;

    public RewardManager(GoldMarket market)
    {
        this.market = market;
    }

    public bool IsRewardAvailable(string rewardKey, int data = 0)
    {
        return Amount(rewardKey) > 0;
    }

    public void RedeemReward(string rewardKey, int data = 0)
    {
        market.GiveGold(Amount(rewardKey));
    }

    static int Amount(string rewardKey)
    {
        if (string.IsNullOrEmpty(rewardKey))
            return 0;
        int start = rewardKey.Length;
        while (start > 0 && char.IsDigit(rewardKey[start - 1]))
            start--;
        int amount;
        return start > 0 && int.TryParse(rewardKey.Substring(start), out amount) ? amount : 0;
    }
}

/// <summary>
/// Reports gold spending to the backend. Offline nothing leaves the machine: the balance the
/// GoldStore keeps is the only record.
/// </summary>
public class GoldSyncController
{
    public void reportBuyHearts(int hearts) { }
    public void reportUnlockChapter(int gateId) { }
    public void reportBuyInGameBooster(string[] boosters) { }
    public void reportBuyPermanentBooster(string permanentBoosterName) { }
}
