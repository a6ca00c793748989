/*
 * Declares the gold currency and six gold packs for the Soomla store, linking each pack to a
 * market product id and a price. They are handed to the store through IStoreAssets as a single
 * currency and six packs, with no goods or categories.
 */
using Soomla.Store;

public class JWCStoreAssetsIOS : IStoreAssets
{
	public const string GOLD_CURRENCY_ITEM_ID = "currency_gold";
	/// <summary>
	/// These ids share the jwcs. prefix with the Amazon class. Only the starter id differs, ending
	/// in starterpack.
	/// </summary>
	public const string GOLD_PACK_15_ID = "jwcs.hard.currency.15";
	public const string GOLD_PACK_40_ID = "jwcs.hard.currency.40";
 
	public const string GOLD_PACK_210_ID = "jwcs.hard.currency.210";
	public const string GOLD_PACK_560_ID = "jwcs.hard.currency.560";
	public const string GOLD_PACK_1200_ID = "jwcs.hard.currency.1200";
	public const string GOLD_PACK_STARTER_ID = "jwcs.hard.currency.starterpack";
	
	/// <summary>
	/// Packs credit this currency because their GOLD_CURRENCY_ITEM_ID matches its item id
	/// "currency_gold".
	/// </summary>
	public static VirtualCurrency GOLD_CURRENCY = new VirtualCurrency("Gold", "", "currency_gold");
	public static VirtualCurrencyPack GOLD_PACK_15 = new VirtualCurrencyPack("15 Gold Pieces", "", "gold_15", 15, GOLD_CURRENCY_ITEM_ID, new PurchaseWithMarket(GOLD_PACK_15_ID, 1.99));
	public static VirtualCurrencyPack GOLD_PACK_40 = new VirtualCurrencyPack("40 Gold Pieces", "", "gold_40", 40, GOLD_CURRENCY_ITEM_ID, new PurchaseWithMarket(GOLD_PACK_40_ID, 4.99));
	
	public static VirtualCurrencyPack GOLD_PACK_210 = new VirtualCurrencyPack("210 Gold Pieces", "", "gold_210", 210, GOLD_CURRENCY_ITEM_ID, new PurchaseWithMarket(GOLD_PACK_210_ID, 29.99));
	public static VirtualCurrencyPack GOLD_PACK_560 = new VirtualCurrencyPack("560 Gold Pieces", "", "gold_560", 560, GOLD_CURRENCY_ITEM_ID, new PurchaseWithMarket(GOLD_PACK_560_ID, 59.99));
	public static VirtualCurrencyPack GOLD_PACK_1200 = new VirtualCurrencyPack("1200 Gold Pieces", "", "gold_1200", 1200, GOLD_CURRENCY_ITEM_ID, new PurchaseWithMarket(GOLD_PACK_1200_ID, 99.99));
	/// <summary>
	/// The starter pack grants 92 gold at 1.99, the same price as the 15-gold pack.
	/// </summary>
	public static VirtualCurrencyPack GOLD_PACK_STARTER = new VirtualCurrencyPack("Starter Gold Pack", "", "gold_starter", 92, GOLD_CURRENCY_ITEM_ID, new PurchaseWithMarket(GOLD_PACK_STARTER_ID, 1.99));
	
	public int GetVersion()
	{
		return 0;
	}
	public VirtualCurrency[] GetCurrencies()
	{
		return new VirtualCurrency[]{ GOLD_CURRENCY };
	}
	
	public VirtualGood[] GetGoods()
	{
		return new VirtualGood[]{ };
	}
	
	public VirtualCurrencyPack[] GetCurrencyPacks()
	{
		// Returns all six declared packs.
		return new VirtualCurrencyPack[]{ GOLD_PACK_15, GOLD_PACK_40, GOLD_PACK_210, GOLD_PACK_560, GOLD_PACK_1200, GOLD_PACK_STARTER };
	}
	
	public VirtualCategory[] GetCategories()
	{
		return new VirtualCategory[]{ };
	}
}
