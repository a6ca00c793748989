/*
 * Defines the gold-purchase contracts over the Soomla store. An IGoldMarket is initialised with
 * store assets and a GoldSyncController, buys items by id, and reports initialisation, purchases
 * as IGoldItem values and cancellations to callbacks. Callers add and remove those callbacks
 * through paired methods.
 */
using System;
using System.Collections.Generic;
using JsonFx.Json;
using Soomla.Store;

#region IGoldMarket Derivative
public interface IGoldItem
{
    double Price { get; }
    string ProductId { get; }
    string OrderId { get; }
    int CurrencyAmount { get; }
}

public interface IGoldMarket
{
    void Initialize(IStoreAssets storeAssets, GoldSyncController goldSyncController);
    void BuyItem(string itemId);
    void AddOnInitialized(Action func);
    void RemoveOnInitialized(Action func);
    void AddOnPurchase(Action<IGoldItem> func);
    void RemoveOnPurchase(Action<IGoldItem> func);
    void AddOnCancelPurchase(Action func);
    void RemoveOnCancelPurchase(Action func);
    MarketItem GetMarketItemForProductId(string productId);
    List<VirtualCurrencyPack> GetVirtualCurrencyPacks();
    void Destroy();
}
#endregion
