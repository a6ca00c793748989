/*
 * Shows the popup for one map gate and offers three ways to open it: enough total stars, spending
 * CelestialKey items, or paying gold. SetGateId stores the gate and runs initialize, which counts
 * keys, works out the remaining pieces and gold price, and turns buttons off and fills the texts.
 * The star and key paths play an animator trigger, record the unlock through BuyMapPiece, send and
 * save collective events, report analytics and close after a coroutine delay. The gold path waits
 * for useGoldCallback, and Activate picks up a success that arrived while the popup was hidden.
 * isOnSequence, set as each delay coroutine starts, blocks further clicks.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections;

public class StarUnlockGatePopup : BasePopup_uGUI
{
	#region Inspector Variables
	[SerializeField]	Text TitleText;
	[SerializeField]	Text StarText;
	[SerializeField]	Text StuffText;
	[SerializeField]	Text GoldText;
	[SerializeField]	Animator anim;
	[SerializeField]	Button StarsButton;
	[SerializeField]	Button StuffButton;
	[SerializeField]	Button GoldButton;
	#endregion

	#region Member Variables
	int gateId;
	int price;
	int moreStarsNeeded;

	int totalStarRequire;
	int totalStuffsRequired;

	UserProgressController userProgressCtrl;

	bool isOnSequence;
	bool isBuyUnlockSuccess;
	bool isOnBuyingSequence;
	#endregion


	#region Override
	/// <summary>
	/// Buttons are re-enabled first because initialize and the unlock sequences only ever turn them
	/// off.
	/// </summary>
	public override void Activate ()
	{
		base.Activate ();

		SetStateButton (StarsButton, true);
		SetStateButton (StuffButton, true);
		SetStateButton (GoldButton, true);

		// A gold success that came in while hidden plays now; a gold purchase still pending
		// re-reads the gate, unless closePopup has already reset gateId to 0.
		if (isBuyUnlockSuccess) {
			playBuyGoldUnlockSequence ();
		} else if (isOnBuyingSequence && gateId != 0) {
			SetGateId (gateId);
		}
	}

	public override void Deactivate ()
	{
		base.Deactivate ();
	}

	public override void Init ()
	{
		base.Init ();
	}

	/// <summary>
	/// Called only from SetGateId, so gateId is set before the gate lookups below.
	/// </summary>
	void initialize ()
	{
		userProgressCtrl = UserProgressHandler.GetInstance ().Controller;
		isOnSequence = false;

		// Each CelestialKey item among the consumables counts as one key.
		int keyCount = 0;
		foreach (Inventory.Item invItem in InventoryManager.Instance.PlayerInventory.ConsumableItems()) {
			if (invItem is CelestialKey) {
				keyCount += 1;
			}
		}

		ChapterData data = LevelDataManager.GetChapterData (userProgressCtrl.GetLastUnlockedNodeId (false));
		GateStar gateNew = GateStarManager.GetGateStarById (gateId);

		moreStarsNeeded = userProgressCtrl.GetMapPieceNeededToPass (gateId);
		totalStarRequire = gateNew.NumberOfStarsRequired;
		totalStuffsRequired = gateNew.NumberOfStuffsRequired;
		price = GameConfig.inst.GetMapPiecePrice (moreStarsNeeded);

		// The last unlocked node's chapter is past this gate, so the gate is already open: all
		// three buttons are turned off and the Unlocked state plays.
		if (data.GateId > gateId) {
			SetStateButton (StarsButton, false);
			SetStateButton (StuffButton, false);
			SetStateButton (GoldButton, false);
			anim.SetTrigger ("Unlocked");
		} else {
			// Example with a requirement of 30: with 30 stars and no keys, only Stuff turns off;
			// with 31 stars, Gold and Stuff turn off; with 20 stars and 2 keys, Gold and Stars
			// turn off.
			if (keyCount > 0 || CollectiveManager.GetTotalUserStars () > totalStarRequire) {
				SetStateButton (GoldButton, false);
			}
			if (CollectiveManager.GetTotalUserStars () < totalStarRequire) {
				SetStateButton (StarsButton, false);
			}
			if (keyCount < 1 || CollectiveManager.GetTotalUserStars () > totalStarRequire) {
				SetStateButton (StuffButton, false);
			}
		}

		// Shows the star and key counts as have/need, such as "25/30".
		StarText.text = CollectiveManager.GetTotalUserStars ().ToString () + "/" + totalStarRequire.ToString ();
		StuffText.text = keyCount.ToString () + "/" + totalStuffsRequired.ToString ();
		GoldText.text = price.ToString ();
	}
	#endregion


	#region Button Action

	public void OnCollectStarsButtonClick ()
	{
		// The star total is checked again at click time, here with >=, so a player with exactly
		// the required stars can unlock.
		if (CollectiveManager.GetTotalUserStars () >= totalStarRequire && !isOnSequence) {
			anim.SetTrigger ("Star_Unlock");
			userProgressCtrl.BuyMapPiece (gateId, 3, true);

			CollectiveManager.SendEventMessage (
				CollectiveEventDefinition.EventDataType.TotalGateUnlockByStar,
				string.Empty);

			CollectiveManager.SaveCollectiveData ();

			sendGateUnlockAnalytic ("Stars");

			// The coroutine sets isOnSequence before it first waits, so a second click is blocked
			// at once.
			StartCoroutine (delayUnlockGateAnimaton (5f, closePopup));
		}
	}

	public void OnUnlockStuffButtonClick ()
	{
		if (!isOnSequence)
		{
			// Consumes keys one at a time and stops once the required count is reached; a player
			// holding fewer keys loses all of them.
			int celestialKeyNeeded = totalStuffsRequired;
			foreach (Inventory.Item invItem in InventoryManager.Instance.PlayerInventory.ConsumableItems()) {
				if (invItem is CelestialKey) {
					InventoryManager.Instance.ConsumeItem (invItem);
					celestialKeyNeeded -= 1;

					if (celestialKeyNeeded == 0) {
						break;
					}
				}
			}

			anim.SetTrigger ("Key_Unlock");
			userProgressCtrl.BuyMapPiece (gateId, 3, true);

			CollectiveManager.SendEventMessage (
				CollectiveEventDefinition.EventDataType.TotalGateUnlockByStuff,
				string.Empty);

			CollectiveManager.SaveCollectiveData ();
			sendGateUnlockAnalytic ("Stuff");

			StartCoroutine (delayUnlockGateAnimaton (3f, closePopup));
		}
	}

	/// <summary>
	/// The flag tells Activate that a purchase is pending, so the popup can rebuild its state if it
	/// is shown again before the callback.
	/// </summary>
	public void OnGoldButtonClick ()
	{
		if (!isOnSequence)
		{
			isOnBuyingSequence = true;
			GoldBuyHelper.BuyUnlockGate (gateId, moreStarsNeeded, useGoldCallback, Analytics.ScreenType.GateUnlockScreen);
		}
	}

	#endregion

	#region delay
	IEnumerator delayClosePopup (float dalayTime)
	{
		yield return new WaitForSeconds (dalayTime);
		closePopup ();
	}

	/// <summary>
	/// Does nothing when the state already matches, so the material is switched only on a real
	/// change, to the disabled look when turning off.
	/// </summary>
	void SetStateButton (Button button, bool enable)
	{
		if (button.enabled == enable) {
			return;
		}
		button.enabled = enable;
		button.interactable = enable;
		SFXManager.inst.SwitchMaterialUGUI (button.gameObject, !enable);
	}

	/// <summary>
	/// The callback can arrive while the popup is hidden; isBuyUnlockSuccess then stays true until
	/// Activate plays the sequence. On failure nothing changes.
	/// </summary>
	void useGoldCallback (bool success)
	{
		if (success) {
			isBuyUnlockSuccess = true;
			if (popupActive) {
				playBuyGoldUnlockSequence ();
			}

			CollectiveManager.SendEventMessage (
				CollectiveEventDefinition.EventDataType.TotalGateUnlockByGold,
				string.Empty);

			CollectiveManager.SendEventMessage (
				CollectiveEventDefinition.EventDataType.LifetimeGoldItemBought,
				gateId.ToString());

			CollectiveManager.SendEventMessage (
				CollectiveEventDefinition.EventDataType.LifetimeTotalGoldSpent,
				string.Empty,
				price
			);

			CollectiveManager.SaveCollectiveData ();

			sendGateUnlockAnalytic("Gold");
		}
	}

	/// <summary>
	/// Clears both purchase flags so a later Activate does not replay the sequence.
	/// </summary>
	void playBuyGoldUnlockSequence ()
	{
		SetStateButton (StarsButton, false);
		SetStateButton (StuffButton, false);
		isOnSequence = true;
		isBuyUnlockSuccess = false;
		isOnBuyingSequence = false;

		anim.SetTrigger ("Gold_Unlock");
		StartCoroutine (delayUnlockGateAnimaton (5f, buyingSeqFinish));
	}

	/// <summary>
	/// Runs after the 5-second gold animation, records the unlock, then closes one second later.
	/// </summary>
	void buyingSeqFinish ()
	{
		userProgressCtrl.BuyMapPiece (gateId, totalStarRequire, false);
		StartCoroutine (delayClosePopup (1f));
	}

	IEnumerator delayUnlockGateAnimaton (float delayTime, System.Action seqFinishCallback)
	{
		isOnSequence = true;
		yield return new WaitForSeconds (delayTime);
		seqFinishCallback ();
	}

	/// <summary>
	/// Tells the scene to refresh, then despawns. Resetting gateId to 0 stops Activate from
	/// reinitializing a gate that is closed.
	/// </summary>
	void closePopup ()
	{
		MessageData messageData = new MessageData ();
		messageData.To = (int)Message.Node.Scene;
		messageData.From = (int)Message.Node.Controller;
		messageData.EventType = (int)Message.EventId.OnRefresh;
		SceneManager.inst.PushMessageData (messageData);

		PopupManager_uGUI.inst.DespawnPopup ("UnlockChapterGatePopup");
		gateId = 0;
	}
	#endregion

	public void SetGateId (int id)
	{
		gateId = id;
		initialize ();
	}

	#region Spine Animation Function
	void resetTriggerAnimation ()
	{
		anim.ResetTrigger ("Star_Unlock");
		anim.ResetTrigger ("Key_Unlock");
		anim.ResetTrigger ("Gold_Unlock");
	}

	/// <summary>
	/// Closing is allowed only while layer 0 is idle or in Unlocked_out, so the close button cannot
	/// cut off an unlock animation.
	/// </summary>
	public void PlayMakerOnClickCloseButton ()
	{
		AnimatorStateInfo animatorInfo = anim.GetCurrentAnimatorStateInfo (0);
		if (animatorInfo.IsName ("Default State") || animatorInfo.IsName ("Unlocked_out")) {
			Deactivate ();
		}
	}

	#endregion
	#region Analytics
	/// <summary>
	/// The gold-only reports use price as initialize computed it.
	/// </summary>
	void sendGateUnlockAnalytic (string unlockMethod)
	{
		int totalStars = CollectiveManager.CountCollectionDataById ("CDID0064");
		int totalCelestialKeys = CollectiveManager.CountCollectionDataById ("CDID0065");
		int totalHearts = CollectiveManager.CountCollectionDataById ("CDID0066");
		int totalVideos = CollectiveManager.CountCollectionDataById ("CDID0088");

		AnalyticsHelper.getInstance ().GateUnlocked (gateId, unlockMethod, totalStars, totalCelestialKeys, totalHearts);
		AdsEventCenter.GetInstance ().GetTracker<AppsFlyerAdsEventTracker> ().UnlockGate (gateId.ToString ());

		if (unlockMethod == "Gold") {
			int purchaseGoldNum = CollectiveManager.CountCollectionDataById ("CDID0085", gateId.ToString ());

			AnalyticsHelper.getInstance ().BoughtGateUnlock (gateId, price);

			AnalyticsHelper.getInstance ().SpentGold (
				"AdventureScreen", 0, gateId.ToString (), purchaseGoldNum,
				price, PPLSDK.GoldStore.GetGoldLeft (), totalVideos);
		}

		FacebookFeedHelper.PostUnlockChapter (gateId);
	}
	#endregion

}
