using System;
using System.Collections.Generic;
using UnityEngine;
using Soomla.Store;
using TALLANOR;

/// <summary>
/// Gold shop: one button per gold pack of the store ("Anim/Packs/Pack1", "Pack2", ...). A pack is
/// paid through the store; once it is bought the caller gets the product id and the gold as
/// "productId.gold", and closing without a purchase gives it null.
/// </summary>
public class BuyGoldPopup : SnapCenterPopup
{
	private static Action<bool> releaseMouseCallback;

	public Button2D buttonClose;
	public TextCtrl GoldText;

	private List<VirtualCurrencyPack> packs = new List<VirtualCurrencyPack>();
	private List<Button2D> packButtons = new List<Button2D>();
	private bool isClosed;

	/// <summary>
	/// The board's release of a drag, called when the shop opens over the game screen.
	/// </summary>
	public static void SetupReleaseMouseCallBack(Action<bool> callback)
	{
		releaseMouseCallback = callback;
	}

	public override void Start()
	{
		base.Start();
		toShow = true;

		if (releaseMouseCallback != null && SceneManager.inst.currentSceneName == "GameScreen")
		{
			releaseMouseCallback(false);
		}

		StoreEvents.OnSoomlaStoreInitialized += setupPacks;
		PPLSDK.GoldStore.OnGoldChanged += updateGold;

		setupPacks();
		updateGold(PPLSDK.GoldStore.GetGoldLeft());
	}

	void OnDestroy()
	{
		StoreEvents.OnSoomlaStoreInitialized -= setupPacks;
		PPLSDK.GoldStore.OnGoldChanged -= updateGold;
	}

	public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
	{
		if (isClosed)
			return false;

		if (buttonClose != null && buttonClose.ProcessInput(pressed, hold, released, ray))
		{
			close(null);
			return true;
		}

		for (int i = 0; i < packButtons.Count; i++)
		{
			if (packButtons[i].ProcessInput(pressed, hold, released, ray))
			{
				PPLSDK.GoldStore.BuyItem(packs[i].ItemId, onGoldPurchased);
				return true;
			}
		}

		return false;
	}

	private void setupPacks()
	{
		packs = PPLSDK.GoldStore.GetVirtualCurrencyPacks();
		packButtons.Clear();

		for (int i = 0; i < packs.Count; i++)
		{
			Transform packNode = transform.FindChild("Anim/Packs/Pack" + (i + 1));
			if (packNode == null)
				break;

			Button2D packButton = packNode.GetComponent<Button2D>();
			if (packButton == null)
				break;

			PurchaseWithMarket market = packs[i].PurchaseType as PurchaseWithMarket;
			string price = market != null ? market.MarketItem.MarketPriceAndCurrency : string.Empty;
			packButton.SetText(packs[i].CurrencyAmount + " " + price);

			packButtons.Add(packButton);
		}
	}

	private void updateGold(int goldLeft)
	{
		if (GoldText != null)
		{
			GoldText.Text = goldLeft.ToString();
		}
	}

	private void onGoldPurchased(int amount, string transactionId, string productId, double price)
	{
		close(productId + "." + amount);
	}

	private void close(string result)
	{
		isClosed = true;
		PopupInSceneManager.inst.DespawnPopup(this);

		if (callback != null)
		{
			callback(result);
		}
	}
}
