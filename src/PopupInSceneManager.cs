/*
 * Keeps a stack of world-space popups spawned from named prefabs into the current scene, with the
 * newest at index 0, and only that top popup receives input. Spawning instantiates the prefab,
 * inserts it at the front, activates it, deactivates the popup below and hides active uGUI popups.
 * Update removes popups whose closing has finished, then reactivates the new top or, once the
 * stack is empty, messages the level-select manager and restores the hidden uGUI popups. A
 * per-name flag blocks a second spawn of the same name until the first instance is destroyed, and
 * one optional shadow object is created for special popups and destroyed on despawn.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Prefab names that SpawnPopup looks up in popupPrefabs; some entries share a name, such as
/// BetaWelcomePopup and ComingSoonPopup, which both give "ComingSoonPopup".
/// </summary>
public struct PopupType
{
	public static string BriefPopup = "BriefPopup";
	public static string WinPopup = "WinPopup";
	public static string FailPopup = "FailPopup";
	public static string DebugPopup = "DebugPopup";
	
	public static string GoldShopPopup = "BuyGoldPopup";
	public static string FakeShopPopup = "BuyFreeGoldPopup";
	
	public static string OptionPopup = "OptionPopup";
	public static string IntroFlyerPopup = "IntroFlyerPopup";
	
	public static string FailConfirmPopup = "FailConfirmPopup";
	public static string ErrorPopup = "GeneralErrorPopup";
	public static string ComingSoonPopup = "ComingSoonPopup";

	public static string DebriefPopup = "LevelCompletePopup";
	public static string NoTicketPopup = "NoTicketPopup";

	public static string HowToPlayPopup = "How2PlayPopup";
	public static string BonusPopup = "JewelBlastAnimation";
	
	public static string LogoutPopup = "FacebookLogOutPopup";
	public static string GiveupConfirmPopup = "GiveupConfirmPopup";
	
	public static string HeartRefillPopup = "HeartRefillPopup";
	
	public static string BuyGoldRewardPopup = "BuyGoldRewardPopup";
	public static string ChapterGatePopup = "NewChapterGatePopup";
	
	public static string BuyGoldReconnectPopup = "BuyGoldReconnectPopup";
	
	public static string FirstFacebookPromptPopup = "FirstFacebookPromptPopup";
	public static string MessageCenterPopup = "MessageCenterPopup";

	public static string WorldTransitionPopup = "WorldTransitionPopup";

    public static string BoosterInformationPopUp = "BoosterInformationPopUp";

    public static string RateUsPopup = "RateUsPopup";

    public static string ShopPupop = "ShopPopup";

    public static string BetaWelcomePopup = "ComingSoonPopup";
    public static string ShopConfirmPopup = "ShopSuccessPopup";
    public static string SocialReengagementPopup = "SocialInterationPopup";

    public static string FreeGoldPrizePopup = "FreeGoldPrizePopup";

    public static string BoosterChestPopup = "BoosterChestPopup";

    public static string NoCombinationFlyerPopup = "NoCombinationFlyerPopup";

    public static string StarterBundlePopup = "GoldPackage";

    public static string AdventHaloweenRewardPopup = "AdventPopup";
    public static string AdventIntroPopup = "AdventIntroTextPopup";
    public static string AdventIntroInAdventurePopup = "AdventIntroduction";

    public static string UnlockChapterGatePopup = "UnlockChapterGatePopup";
    public static string DailyAchievementPopup = "DailyAchievementPopup";

}

public class PopupInSceneManager : MessageHandler
{
    /// <summary>
    /// Assigned in Awake, so other code reaches whichever instance awoke last.
    /// </summary>
    static public PopupInSceneManager inst;

	public Transform popupShadowPrefab;
	public Transform[] popupPrefabs;
	
	GameObject shadow;
	/// <summary>
	/// Index 0 is the topmost popup.
	/// </summary>
	List<BasePopup> popups;
	List<BasePopup> desPopups;

	/// <summary>
	/// Keyed by prefab name: false while an instance is open, true once it has been destroyed; a
	/// name that was never spawned is absent and counts as free.
	/// </summary>
	private Dictionary<string, bool> _popupSpawnStatus;

	public static float delayShowingButton = 0.5f;
	
	void Awake()
	{
		inst = this;
	}
	
	void Start () 
	{
		popups = new List<BasePopup>();
		desPopups = new List<BasePopup>();

		_popupSpawnStatus = new Dictionary<string, bool>();
	}
	
	void Update () {
		foreach (BasePopup popup in popups)
		{
			//Update to finish destroy
			if (popup.IsFinishedDestroy())
			{
				Destroy(popup.gameObject);
				// Removal waits for the second loop because changing popups inside its own foreach
				// would throw.
				desPopups.Add(popup);
			}
		}
		
		//Update popup list
		foreach (BasePopup popup in desPopups)
		{
			popups.Remove(popup);
			// When the last popup closes, the map is told to show its GUI; otherwise
			// the new top is reactivated.
			if (popups.Count == 0)
			{
				MessageData data = new MessageData();
				data.EventType = MessageDataDef.SHOW_GUI_IN_MAP;
				data.From = MessageDefinition.POPUP_MANAGER;
				data.To = MessageDefinition.LEVELSELECT_MANAGER;
				
				SceneManager.inst.PushMessageData(data);
			}
			else
			{
				popups[0].DidBecomeActive();
			}

			//Reset popup status
			string popupName = popup.name.Substring(0, popup.name.IndexOf("(Clone)"));
			if(_popupSpawnStatus.ContainsKey(popupName)){
				if(!_popupSpawnStatus[popupName]){
					_popupSpawnStatus[popupName] = true;
				}
			}

		}
		desPopups.Clear();

		//restore all hide popup
		if (popups.Count == 0)
		{
			// Runs every frame while the stack is empty; after the first call RestoreUGUIPopups
			// finds hideStacks already cleared.
			PopupManager_uGUI.inst.RestoreUGUIPopups();
		}

	}

	public bool IsClean()
	{
		return popups.Count == 0;
	}
	
	public BasePopup SpawnPopup(string popupType, string param = "", System.Action<string> callback = null)
	{
		Debug.Log("Spwan Popup " + popupType);
		// The first "WinPopup" request adds false and spawns it; later requests return null until
		// Update sets the flag back to true after that popup is destroyed.
		if(_popupSpawnStatus.ContainsKey(popupType)){
			if(_popupSpawnStatus[popupType]){
				_popupSpawnStatus[popupType] = false;
			}else {
				return null;
			}
		}else{
			_popupSpawnStatus.Add(popupType, false);
		}

		Transform prefab = System.Array.Find(this.popupPrefabs, p => p != null && p.name == popupType);
		if (prefab == null)
		{
			Debug.LogError("Popup Name " + popupType + " Not found in PopupInSceneManager");
			return null;
		}
		
		return SpawnPopup(prefab, param, callback);
	}
	
	//Force Spawn Popup bypass Popup Status
	public BasePopup ForceSpawnPopup(string popupType, string param = "", System.Action<string> callback = null){

		//Reset Popup Spawn Status
		if(_popupSpawnStatus.ContainsKey(popupType)){
			// Unlike SpawnPopup, a false flag does not stop this spawn, so a second instance of an
			// open name can appear.
			if(_popupSpawnStatus[popupType]){
				_popupSpawnStatus[popupType] = false;
			}
		}else{
			_popupSpawnStatus.Add(popupType, false);
		}

		Transform prefab = System.Array.Find(this.popupPrefabs, p => p != null && p.name == popupType);
		if(prefab == null){
			return null;
		}
		
		return SpawnPopup(prefab, param, callback);
	}
	
	public BasePopup SpawnPopup(Transform prefab, string param = "", System.Action<string> callback = null)
	{	
		// Centers the popup using screen size divided by APP_SCALE, and each live popup not marked
		// toDestroy lowers z by 20: with two live popups z = -20 - 40 = -60.
		Vector3 position = new Vector3(Screen.width/2/Main.APP_SCALE, Screen.height/2/Main.APP_SCALE, -20-popups.FindAll(m => !m.toDestroy).Count*20);
		
		Transform popup = Instantiate(prefab, position, Quaternion.identity) as Transform;
		popup.parent = SceneManager.inst.currentScene.transform;
		popup.transform.localScale = Vector3.one;
		popup.transform.localPosition = position;
		BasePopup basePopup = popup.GetComponent<BasePopup>();
		
		basePopup.Init(param);
		basePopup.AddCallback(callback);
		
		// Inserting at the front keeps the newest at index 0, which ProcessInput,
		// GetLatestPopupName and Update treat as the top.
		popups.Insert(0, popup.GetComponent<BasePopup>());
		
		//our popup already in the game
		// but show first popup at first
		// just very first popup
		popups[0].DidBecomeActive();
		
		//hide some popup
		if (popups.Count > 1)
		{
			// Only the popup directly below is deactivated; deeper ones were deactivated when they
			// were covered.
			popups[1].DidBecomeDeactive();
		}
		
		// The hidden uGUI popups come back only when this stack becomes empty in Update.
		PopupManager_uGUI.inst.HideUGUIPopups();

		return basePopup;
	}
	
	public void SpawnSpecialPopup(string popupType, string param = "", System.Action<string> callback = null)
	{
		// At most one shadow exists at a time, and it is created only while none is present.
		if (shadow == null)
		{
			//Special shadow popup doesn't go to Z -50
			Vector3 shadowPosition = new Vector3(Screen.width/2/Main.APP_SCALE, Screen.height/2/Main.APP_SCALE, 10f);

			//Check if popup should spawn already then don't spawn shadow
			if(_popupSpawnStatus.ContainsKey(popupType)){
				// No shadow is made while an instance of this name is open, matching SpawnPopup,
				// which refuses that spawn.
				if(_popupSpawnStatus[popupType])
				{
					Transform shadow = Instantiate(popupShadowPrefab, shadowPosition, Quaternion.identity) as Transform;
					shadow.parent = SceneManager.inst.currentScene.transform;
					shadow.localPosition = shadowPosition;
					this.shadow = shadow.gameObject;
				}
			}else{
				Transform shadow = Instantiate(popupShadowPrefab, shadowPosition, Quaternion.identity) as Transform;
				shadow.parent = SceneManager.inst.currentScene.transform;
				shadow.localPosition = shadowPosition;
				this.shadow = shadow.gameObject;
			}
		}
		SpawnPopup(popupType, param, callback);
	}

	/// <summary>
	/// Same rule as SpawnPopup: true when no instance of that name is currently open.
	/// </summary>
	public bool CheckIsGameCanPause(string popupType){
		bool isCanPause = false;

		if(_popupSpawnStatus.ContainsKey(popupType)){
			if(_popupSpawnStatus[popupType]){
				isCanPause = true;
			}
		}else {
			isCanPause = true;
		}

		return isCanPause;
	}
	
	public bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
	{
		if (popups.Count > 0)
		{
			// Only the top popup gets input, and the manager reports it consumed whenever any
			// popup is open.
			popups[0].ProcessInput(pressed, hold, released, ray);
			return true;
		}
		
		return false;
	}

	public string GetLatestPopupName()
	{
		string popupName = string.Empty;

		if (popups.Count > 0) {
			popupName = popups[0].name;

			 // Relies on the instance name containing "(Clone"; everything from that point on is
			 // cut off.
			 int idx = popupName.LastIndexOf ("(Clone");
			
			popupName = popupName.Substring(0, idx);
		}

		return popupName;
	}

	public BasePopup GetPopupByType(string popupTypeName)
	{
		BasePopup basePopUp = null;
		
		if (popups.Count > 0) {
			// Matches by substring, so a short type name can match a longer popup name; the first
			// hit is the one nearest the top.
			basePopUp = popups.FirstOrDefault(p => p.name.Contains(popupTypeName));
		}
		
		return basePopUp;
	}

	public bool IsNoPopupOpen(){

		return popups.Count == 0;
	}
	
	public void DespawnPopup(BasePopup popup, bool forceClose = false, bool clearShadow = false)
	{
		// Moves the popup 10 units along its own z axis before it starts closing.
		popup.transform.Translate(0f, 0f, 10f);
		if (forceClose)
		{
			popup.ForceDespawnPopup();
		}
		else
		{
			popup.DespawnPopup();
		}
		
		if (this.shadow != null)
		{
			// The stack still holds the closing popup until Update removes it, so a count of 1
			// means this is the last popup.
			if (clearShadow || this.popups.Count == 1)
			{
				Destroy(shadow);
			}
		}
	}
	
	public void DespawnAllPopup()
	{
		foreach (BasePopup popup in popups)
		{
			popup.DespawnPopup();
		}
		
		if (this.shadow != null)
		{
			Destroy(shadow);
		}
	}
	
	public void ForceDespawnAllPopup()
	{
		foreach (BasePopup popup in popups)
		{
			popup.ForceDespawnPopup();
		}
		
		if (this.shadow != null)
		{
			Destroy(shadow);
		}
	}

	public void SetTextAllPopup(){
		foreach(BasePopup popup in popups){
			popup.SetAllText();
		}
	}
	
	#region MessageHandler implementation
	public override bool MessageReciever(MessageData data)
	{
		if (data.To == MessageDefinition.POPUP_MANAGER)
		{
			switch(data.EventType)
			{
			// Event codes 0, 2 and 3 mean spawn, special spawn and despawn all, reading the name
			// from Data[0]; any other event sent here is still reported as handled.
			case 0:
				this.SpawnPopup(data.Data[0].ToString());
				break;
			case 2:
				this.SpawnSpecialPopup(data.Data[0].ToString());
				break;
			case 3:
				DespawnAllPopup();
				break;
			}
			return true;
		}
		return false;
	}
	#endregion	
}
