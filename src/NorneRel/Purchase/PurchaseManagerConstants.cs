/*
 * Defines the purchase contract. A manager is initialised with a purchase system and the item
 * list, buys by item key, and exposes events for init and purchase outcomes, the purchase ones
 * carrying a string. Each item states its keys, quantity, default price and whether it is
 * consumable.
 */
using System;
using System.Collections.Generic;

namespace NorneRel.Purchase
{
    #region Interface
    public interface IItemData
    {
        string Name { get; }
        int Quantity { get; }
        string ItemKey { get; }
        string IAPKey { get; }
        double DefaultPrice { get; }
        bool IsConsumable { get; }
    }

    public interface IPurchaseManager
    {
        event Action InitComplete;
        event Action InitFailed;
        event Action<string> PurchaseComplete;
        event Action<string> PurchaseFailed;

        void Init(IPurchaseSystem purchaseSystem, IEnumerable<IItemData> itemDataList);
        void PurchaseItem(string itemKey);
        string GetProductPrice(string itemKey);
    }
    #endregion
}
