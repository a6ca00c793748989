// Stand-in for Soomla Store (Soomla.Store): SoomlaStore, StoreInfo, StoreInventory and StoreEvents. No billing: a market purchase answers unpaid.
using System;
using System.Collections.Generic;

namespace Soomla.Store
{
	public static class StoreEvents
	{
		public static Action OnSoomlaStoreInitialized = delegate { };
		public static Action<PurchasableVirtualItem> OnMarketPurchaseStarted = delegate { };
		public static Action<PurchasableVirtualItem, string, Dictionary<string, string>> OnMarketPurchase = delegate { };
		public static Action<PurchasableVirtualItem> OnMarketPurchaseCancelled = delegate { };
		public static Action<int> OnUnexpectedStoreError = delegate { };
	}

	/// <summary>How the market answers a purchase.</summary>
	public enum MarketAnswer
	{
		Cancelled,
		Failed,
		Paid
	}

	public static class SoomlaStore
	{
		/// <summary>The error code sent with OnUnexpectedStoreError when a purchase fails.</summary>
		public const int ERROR_PURCHASE_FAIL = 3;

		/// <summary>
		/// The market's answer to the next purchases. Real billing is not rebuilt, so it answers
		/// Cancelled; only a test's own call may set another answer.
		/// </summary>
		public static MarketAnswer TestAnswer = MarketAnswer.Cancelled;

		private static int orderCount;

		public static bool Initialized { get; private set; }

		public static bool Initialize(IStoreAssets storeAssets)
		{
			StoreInfo.SetStoreAssets(storeAssets);
			Initialized = true;
			StoreEvents.OnSoomlaStoreInitialized();
			return true;
		}

		/// <summary>Asks the market for the product; the answer comes through StoreEvents.</summary>
		public static void BuyMarketItem(string productId, string payload)
		{
			PurchasableVirtualItem item = StoreInfo.GetPurchasableItemWithProductId(productId);
			StoreEvents.OnMarketPurchaseStarted(item);
			// Unlike Soomla, which waits for the platform's billing, this stub raises the answer
			// at once, inside this call, from TestAnswer. A Paid answer carries numbered test
			// order ids and tokens; for example, the second paid purchase sends test-order-2 and
			// test-token-2.
			switch (TestAnswer) {
			case MarketAnswer.Paid:
				orderCount++;
				var extra = new Dictionary<string, string> {
					{ "orderId", "test-order-" + orderCount },
					{ "purchaseToken", "test-token-" + orderCount },
				};
				StoreEvents.OnMarketPurchase(item, payload, extra);
				break;
			case MarketAnswer.Failed:
				StoreEvents.OnUnexpectedStoreError(ERROR_PURCHASE_FAIL);
				break;
			default:
				StoreEvents.OnMarketPurchaseCancelled(item);
				break;
			}
		}
	}

	public static class StoreInfo
	{
		private static readonly Dictionary<string, VirtualItem> itemsById = new Dictionary<string, VirtualItem>();
		private static readonly Dictionary<string, PurchasableVirtualItem> itemsByProductId = new Dictionary<string, PurchasableVirtualItem>();

		public static List<VirtualCurrency> Currencies = new List<VirtualCurrency>();
		public static List<VirtualCurrencyPack> CurrencyPacks = new List<VirtualCurrencyPack>();
		public static List<VirtualGood> Goods = new List<VirtualGood>();
		public static List<VirtualCategory> Categories = new List<VirtualCategory>();

		internal static void SetStoreAssets(IStoreAssets assets)
		{
			itemsById.Clear();
			itemsByProductId.Clear();
			Currencies = new List<VirtualCurrency>(assets.GetCurrencies());
			CurrencyPacks = new List<VirtualCurrencyPack>(assets.GetCurrencyPacks());
			Goods = new List<VirtualGood>(assets.GetGoods());
			Categories = new List<VirtualCategory>(assets.GetCategories());
			foreach (var currency in Currencies)
				itemsById[currency.ItemId] = currency;
			foreach (var pack in CurrencyPacks)
				AddPurchasable(pack);
			foreach (var good in Goods)
				AddPurchasable(good);
		}

		private static void AddPurchasable(PurchasableVirtualItem item)
		{
			itemsById[item.ItemId] = item;
			if (item.PurchaseType is PurchaseWithMarket market)
				itemsByProductId[market.MarketItem.ProductId] = item;
		}

		public static VirtualItem GetItemByItemId(string itemId)
		{
			if (itemId != null && itemsById.TryGetValue(itemId, out VirtualItem item))
				return item;
			throw new VirtualItemNotFoundException("ItemId", itemId);
		}

		public static PurchasableVirtualItem GetPurchasableItemWithProductId(string productId)
		{
			if (productId != null && itemsByProductId.TryGetValue(productId, out PurchasableVirtualItem item))
				return item;
			throw new VirtualItemNotFoundException("ProductId", productId);
		}
	}

	public static class StoreInventory
	{
		/// <summary>Buys an item by its item id; an item sold on the market goes to the market.</summary>
		public static void BuyItem(string itemId, string payload = "")
		{
			var item = StoreInfo.GetItemByItemId(itemId) as PurchasableVirtualItem;
			// Unlike Soomla, whose BuyItem also pays for items priced in virtual currency, this
			// stub throws for any item that is not sold on the market.
			if (item == null || !(item.PurchaseType is PurchaseWithMarket market))
				throw new NotSupportedException("Item " + itemId + " is not sold on the market");
			SoomlaStore.BuyMarketItem(market.MarketItem.ProductId, payload);
		}
	}

	public class VirtualItemNotFoundException : Exception
	{
		public VirtualItemNotFoundException(string lookupField, string lookupValue)
			: base("Virtual item was not found when searching with " + lookupField + "=" + lookupValue) { }
	}
}
