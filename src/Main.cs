using System.Collections;
using System.Collections.Generic;
using Soomla.Store;
using UnityEngine;

/// <summary>
/// The boot scene's first component. Holds the screen scale and the board layout constants, starts
/// the managers that nothing else starts, passes the back and menu keys on each frame, and then loads
/// the map. Its object, and everything under it, is kept across loads.
/// </summary>
public class Main : MonoBehaviour
{
	public static Main inst;

	// Layout units are the pixels of a 640 pixel wide screen; APP_SCALE is screen pixels per unit.
	public static float APP_SCALE = Screen.width / 640f;
	// Screens squarer than 3:2 (4:3 tablets) show the map frame's full width.
	public static bool IS_TABLET = (float)Screen.height / Screen.width < 1.45f;

	// A board has at most 9 x 9 tiles of 80 units, scaled down to fit the 640 unit width.
	public const float BOARD_TILESIZE = 80f;
	public const float BOARD_SCALE = 0.85f;
	public const float BOARD_OBJECTSCALE = 1f;
	public const float BOARD_OBJECTIMAGESIZE = 80f;
	// Tile (0,0) sits half a tile in from the board's left edge, in the top row; rows grow downward.
	public const int BOARD_STARTLOCATION_X = 40;
	public const int BOARD_STARTLOCATION_Y = 680;

	// The lowest level from which holiday campaigns are offered on the map.
	public static int START_CAMPAIGN_LV = 10;
	// Set when coming back to the map should open the brief popup at once.
	public static bool IsGoToBriefPopupExist = false;

	public HolidayEventRewardManager HolidayEventtRewardManager { get; private set; }

	void Awake()
	{
		inst = this;
		DontDestroyOnLoad(gameObject);

		APP_SCALE = Screen.width / 640f;
		IS_TABLET = (float)Screen.height / Screen.width < 1.45f;
		HolidayEventtRewardManager = new HolidayEventRewardManager();
	}

	// A coroutine: the managers kept across loads set their instances in their own Awake and Start,
	// which have all run by the next frame.
	IEnumerator Start()
	{
		Debug.Log("Main: start-up, screen " + Screen.width + "x" + Screen.height + ", APP_SCALE " + APP_SCALE + (IS_TABLET ? ", tablet" : ""));
		yield return null;

		SceneStateManager.Init();
		NorneRel.Data.DataCenter.Inst.Initialize();
		CollectiveManager.Init();
		DailyQuestManager.Init();
		SequenceManager.Init();
		GateStarManager.Init();
		BoosterChestUtil.LoadData();
		SelectedBoosterUtil.LoadData();
		LocalNotificationUtility.Init();
		BoosterManager.inst.Init();
		InventoryManager.Instance.Init();

		// Events go to the social SDK's bridge; a development build also prints them. The Flurry and
		// InMobi bridges need the maker's API keys, which the project does not have.
		AnalyticsCenter.getInstance().AddBridge(new AnalyticsBridge_Facebook());
		if (Debug.isDebugBuild)
		{
			AnalyticsCenter.getInstance().AddBridge(new AnalyticsBridge_Debug_Editor());
		}

		IStoreAssets storeAssets;
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			storeAssets = new JWCStoreAssetsIOS();
		}
		else
		{
			storeAssets = new JWCStoreAssetsAndroid();
		}
		GoldMarket.inst.Initialize(storeAssets, null);

		// The ad trackers report the gold packs by product id; the maker's AppsFlyer key is not here.
		Dictionary<string, string> packNames = new Dictionary<string, string>();
		Dictionary<string, float> packPrices = new Dictionary<string, float>();
		foreach (VirtualCurrencyPack pack in storeAssets.GetCurrencyPacks())
		{
			MarketItem item = ((PurchaseWithMarket)pack.PurchaseType).MarketItem;
			packNames[item.ProductId] = pack.Name;
			packPrices[item.ProductId] = (float)item.Price;
		}
		AdsEventCenter.GetInstance().AddTracker(new FacebookAdsEventTracker());
		AdsEventCenter.GetInstance().AddTracker(new AppsFlyerAdsEventTracker(string.Empty, packNames, packPrices));

		SceneManager.inst.LoadScene("LevelSelect");
	}

	void Update()
	{
		// The back and menu keys.
		SceneStateManager.Update();
	}
}
