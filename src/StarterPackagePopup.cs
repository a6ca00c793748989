/*
 * Sells one time-limited bundle that pairs gold with the permanent FastHeartCooldown booster. Init
 * parses its parameter into a bundle type and looks up the bundle. Start subscribes to store
 * events, finds the matching currency pack and shows its market price on the buy button. A buy
 * first opens a reconnect popup and buys the pack only on "connected". The success handler buys
 * the booster, marks the bundle purchased and shows a reward popup. Update redraws the countdown
 * each frame, and OnDestroy removes the same three handlers that Start added.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using TALLANOR;
using Soomla.Store;

public class StarterPackagePopup : SnapCenterPopup 
{
	public Button2D ButtonClose;
	public Button2D ButtonBuy;
	public Button2D BoosterInfoText;

	public TextCtrl TimeCountText;
	public TextCtrl BuyButtonText;

	BundleEventData bundleData;
	VirtualCurrencyPack virtualProduct;

	string paramData = string.Empty;

	static System.Action<bool> aip;

	public override void Start()
	{
		base.Start();	
		StoreEvents.OnSoomlaStoreInitialized += updatePrices;
		StoreEvents.OnMarketPurchase += updateGold;
		PPLSDK.GoldStore.OnGoldChanged += updateGold;
		// Called directly as well as on the store event, so the price fills in whether or not that
		// event fires later.
		updatePrices();
		updateGold(null, null, null);

		AudioManager.inst.PlaySound(SoundEvent.POPUP_IN.GetHashCode());
		AdsEventCenter.GetInstance().ViewedScreen("StarterPackagePopupScreen");

		setupUI();
	}

	void OnDestroy()
	{
		StoreEvents.OnSoomlaStoreInitialized -= updatePrices;
		StoreEvents.OnMarketPurchase -= updateGold;
		PPLSDK.GoldStore.OnGoldChanged -= updateGold;
	}


	int lastSecondTime = -1;
	public override void Init(string param)
	{
		Debug.LogWarning("StarterPackagePopup Init");
		base.Init(param);
		paramData = param;
		// Enum.Parse ignores case here and throws if the parameter names no BundleType.
		BundleEventData.BundleType bundleType = (BundleEventData.BundleType)System.Enum.Parse(typeof(BundleEventData.BundleType), paramData, true);
		bundleData = BundlePackagemanager.GetExistBundleFromType(bundleType);

		toShow = true;
	}

	/// <summary>
	/// The buttons are tried in order, and the first that takes the input ends the call with true.
	/// </summary>
	public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
	{
		if (ButtonClose != null && ButtonClose.ProcessInput(pressed, hold, released, ray))
		{
			PopupInSceneManager.inst.DespawnPopup(this);
			return true;
		}

		if (BoosterInfoText != null && BoosterInfoText.ProcessInput(pressed, hold, released, ray))
		{
			PopupInSceneManager.inst.SpawnPopup(PopupType.BoosterInformationPopUp, BoosterTypeDef.FastHeartCooldown.ToString());
			return true;
		}

		if (ButtonBuy != null && bundleData != null && ButtonBuy.ProcessInput(pressed, hold, released, ray))
		{
			// The purchase runs only when the reconnect popup reports exactly "connected".
			PopupInSceneManager.inst.SpawnPopup(PopupType.BuyGoldReconnectPopup, string.Empty, (string status) =>
			{
				if (status == "connected")
				{
					tryPurchaseGold();
					AudioManager.inst.PlaySound(SoundEvent.MUTE_BTN_ON.GetHashCode());
				}
			});
			return true;
		}

		return false;
	}

	public override void DespawnPopup()
	{
		base.DespawnPopup();
		LevelSelectGUI.GetInstance().UpdateMaxHeartNumber();
		AudioManager.inst.PlaySound(SoundEvent.POPUP_OUT.GetHashCode());

		// Updates the bundle's status and hides the level-select bundle icon once its last visit
		// is marked done.
		if(bundleData != null)
		{
			BundlePackagemanager.CheckTimeAndUpdateStatus(bundleData.BundlePackageType);
			if(BundlePackagemanager.GetLastVisitIsDoneStatus(bundleData.BundlePackageType))
			{
				LevelSelectGUI.GetInstance().ShowBundleIcon(false);
			}
		}
	}
	void updateTimeInterval()
	{
		if(bundleData == null) return;

		System.TimeSpan timeDiff = BundlePackagemanager.GetTimeDifferentFromStartTime(bundleData.BundlePackageType);
		// Redraws only when the seconds part changes and the span is not negative, as HH:MM:SS,
		// such as 01:05:09.
		if(lastSecondTime != timeDiff.Seconds && timeDiff.TotalSeconds >= 0d)
		{
			TimeCountText.Text = timeDiff.Hours.ToString("D2") + ":" + timeDiff.Minutes.ToString("D2") + ":" + timeDiff.Seconds.ToString("D2");
			lastSecondTime = timeDiff.Seconds;
		}
	}

	void setupUI()
	{
		if(bundleData == null) return;
	}

	void tryPurchaseGold()
	{
		// Needs both the bundle and the pack that updatePrices resolved; otherwise the click does
		// nothing.
		if (bundleData != null && virtualProduct != null)
		{
			Debug.LogWarning("StarterPackagePopup Item LocalID: " + virtualProduct.ItemId);
			AdsEventCenter.GetInstance().ViewedContent("Gold", virtualProduct.ItemId,
				(float)((virtualProduct.PurchaseType as PurchaseWithMarket).MarketItem.Price));
			PPLSDK.GoldStore.BuyItem(virtualProduct.ItemId, goldPurchaseSuccessful);
		}
	}

	void tryPurchaseForEditor()
	{
		PPLSDK.GoldStore.GiveGold(92);
		goldPurchaseSuccessful(92, string.Empty, string.Empty);
	}

	/// <summary>
	/// The reward shown is the gold received minus the booster's cost: with 92 gold and a cost of
	/// 30 it shows 62. The ad purchase event is sent only when a price is passed.
	/// </summary>
	void goldPurchaseSuccessful(int amount, string transacId, string productId, double price = 0)
	{
		purchaseBooster();
		
		BundlePackagemanager.PurchaseBundle(bundleData.BundlePackageType);
		amount -= BoosterManager.inst.GetBooster(BoosterTypeDef.FastHeartCooldown).Cost;
		PopupInSceneManager.inst.SpawnPopup(PopupType.BuyGoldRewardPopup, amount.ToString(), (string x) =>
		{
			PopupInSceneManager.inst.DespawnPopup(this);
			if(callback != null)
			{
				callback(amount.ToString());
			}
			LevelSelectGUI.GetInstance().ShowBundleIcon(false);
		});

		if (price > 0)
		{
			AdsEventCenter.GetInstance().Purchase(transacId, productId, price);
		}
	}

	void purchaseBooster()
	{
		GoldBuyHelper.BuyPermanentBooster(
			BoosterTypeDef.FastHeartCooldown,
			(purchaseSuccessful) =>
		{
			if (purchaseSuccessful)
			{
				PPLSDKConfig.inst.HeartCooldown = 900;
			}
		},
			Analytics.ScreenType.PermaShopScreen
		);
	}

	void updatePrices()
	{	
		Debug.LogWarning("StarterPackagePopup updatePrices");
		if(bundleData != null)
		{
			// Finds the pack whose ItemId matches the bundle's virtual id; with none,
			// virtualProduct stays null and buying does nothing.
			virtualProduct = PPLSDK.GoldStore.GetVirtualCurrencyPacks().FirstOrDefault((p) => p.ItemId == bundleData.ItemVirtualId);
			if(virtualProduct != null)
			{
				Debug.LogWarning("StarterPackagePopup Virtual Product Item ID: " + virtualProduct.ItemId + " ProductId: " + virtualProduct.CurrencyItemId);
			}
			MarketItem marketItem = PPLSDK.GoldStore.GetMarketItemForProductId(bundleData.ProductId);
			if(marketItem != null)
			{
				Debug.LogWarning("StarterPackagePopup marketItem Price: " + marketItem.MarketPriceAndCurrency);
				BuyButtonText.Text = "Buy Now!! " + marketItem.MarketPriceAndCurrency;
			}
		}
	}
	
	/// <summary>
	/// Matches the market purchase event's signature.
	/// </summary>
	void updateGold(PurchasableVirtualItem item, string payload, Dictionary<string, string> extra)
	{
		updateGold();
	}

	/// <summary>
	/// Matches the OnGoldChanged signature.
	/// </summary>
	void updateGold(int gold)
	{
		updateGold();
	}
	
	void updateGold()
	{
		
	}

	void Update()
	{
		updateTimeInterval();
	}
}
