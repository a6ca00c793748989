/*
 * Declares an in-app purchase service: initialized with item data, it buys items by IAP key,
 * reports outcomes through events and accepts a purchase verifier.
 */
using System;
using System.Collections.Generic;

namespace NorneRel.Purchase {

    public interface IPurchaseSystem {

        event Action InitComplete;
        event Action InitFailed;

        event Action<string> PurchaseComplete;
        event Action<string> PurchaseFailed;

        void Init (IEnumerable<IItemData> itemDataList);
        void PurchaseItem (string iapKey);

        void SetPurchaseVerifier (IPurchaseVerifier purchaseVerifier);

        /// <summary>
        /// Takes the same IAP key used by PurchaseItem and returns the price as a string.
        /// </summary>
        string GetProductPrice (string iapKey);
    }

}
