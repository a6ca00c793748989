/*
 * Drives the level-complete popup. Start reads the selected level and final score, fills the
 * title, runs the score counter, works out the star count and reports score and star events, then
 * lays out the three reward slots. Button display is gated by isReadyToShowButton, which is set
 * when there is no fresh reward, on any press, or through PlayMakerSetReadyToShowButton; Update
 * then calls showButton once. The same press or call also sets isReadyToShowUnseenItems, so Update
 * shows unseen items one description popup at a time. The just-claimed reward marks are read by
 * SetupRewardsIcon and IsRewardAvailable before Start clears them.
 */
using UnityEngine;
using System.Collections;
using GameScenes;

public class SummaryWinPopup : SnapCenterPopup
{
	private const string REWARD_EVENT_NAME = "threeStars";

	private const string GOLDREWARD_FINISH_STATE = "Finish";
	private const float GOLDICON_MOVETIME = 0.7f;
	private const float GOLDICON_SCALE = 0.7f;
	private const float NEXTBUTTON_DELAY = 2.0f;

	public TALLANOR.Button2D buttonRetry;
	public TALLANOR.Button2D buttonNext;
	public Element HightScoreBadge;
	public TextCtrl titleText;
	public tk2dTextMesh scoreText;
	public TALLANOR.StarGauge starGauge;
	public float HighScoreDelay = 1.0f;
	public Transform GotItemPopup;

	private int currentScore = 0;
	private int getStar = 0;

	[HideInInspector]
	public bool isReadyToShowButton;
	private bool isReadyToShowUnseenItems;
	private bool isRewardAvaliable;
	private int currentGold;
	private Transition goldBarTransition;
	private bool isDelayToShowNextButton;

	[SerializeField] Animator MainAnim;
	[SerializeField] bool TestMode;

	private StuffDescriptionPopup stuffDescPopup;

	/// <summary>
	/// Runs once when the popup opens; LoginSucccess only refreshes the friend panel.
	/// </summary>
	public override void Start()
	{
		base.Start();

		// Tell the character to run
		ShowCharacter (true);

		if (TestMode) {
			this.GetComponent<PlayMakerFSM>().SendEvent("StartRewardSequence");
			return;
		}

		LevelData selectedLevelData = null;
		selectedLevelData = LevelDataManager.GetSelectedLevelData();

		try {

		// Set labels
		titleText.Text = Localization.T("Level").ToUpper() + ' ' + selectedLevelData.id;

			// 動畫效果
		AnimationDriver.SetupRunningText(scoreText.gameObject, 0, GameSceneManager.Score, 1, "#,0");

		// The level's score targets set the star thresholds, so getStar is the number of targets
		// the final score reaches.
		starGauge.Init(selectedLevelData.scoreTarget.ToArray());
		getStar = starGauge.WinPopupGetStar(GameSceneManager.Score);

		// Activate HighScoreBadge if highscore
		if (GameSceneManager.Score > GameSceneManager.CurrentHiScore) {
			StartCoroutine(WaitToShowHighScoreBadge(HighScoreDelay));

			CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.HighestScoreEarned, selectedLevelData.id.ToString(), GameSceneManager.Score, true);
			
			int hightestStar = starGauge.WinPopupGetStar(GameSceneManager.CurrentHiScore);
			if (getStar > hightestStar) {
				CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.HighestStarEarned, selectedLevelData.id.ToString(), getStar, true);
			}
		}

			// Defaults to the one-star event. Only 2 and 3 are switched, so a getStar of 0 also
			// reports EarnedOneStar.
			CollectiveEventDefinition.EventDataType eventId = CollectiveEventDefinition.EventDataType.EarnedOneStar;
			switch (getStar) {

			case 2:
				eventId = CollectiveEventDefinition.EventDataType.EarnedTwoStar;
				break;

			case 3:
				eventId = CollectiveEventDefinition.EventDataType.EarnedThreeStar;
				break;
			}

			CollectiveManager.SendEventMessage(eventId, selectedLevelData.id.ToString(), 1);

			CollectiveManager.SetLevelStar(selectedLevelData.id, getStar);
		CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.StarObtained, selectedLevelData.id.ToString(), getStar);

		CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.TotalScoreEarned, selectedLevelData.id.ToString(), GameSceneManager.Score);

		} catch (System.Exception e) {
			Debug.LogError (e);
		}

		if (friendPanel != null)
		{
			friendPanel.SetLevelId (selectedLevelData.id);
		}

		toShow = true;

		// Check and display rewards
		SetupRewardsIcon();
		// This has to come after the try block because it reads getStar. With no fresh reward to
		// animate, the buttons are allowed to appear on the next Update.
		isRewardAvaliable = IsRewardAvailable();
		if(!isRewardAvaliable) {
			isReadyToShowButton = true;
		}

		// Check and display new created item
		isReadyToShowUnseenItems = false;

		// Clear before next level
		InventoryManager.Instance.ClearJustClaimedLevelRewards();

		StartCoroutine("MainSequence");

		if (CollectiveManager.IsFirstUserForCollectiveData)
		{
			CollectiveManager.IsFirstUserForCollectiveData = false;
		}
		CollectiveManager.SaveCollectiveData();

		if (DailyQuestManager.IsUserUnlockingQuestSystem())
		{
			DailyQuestManager.StopRecordCollective();
		}

		AnalyticsHelper.getInstance().EarnStars(getStar, CollectiveManager.CountCollectionDataById( "CDID0001", null ) );
	}

	/// <summary>
	/// Waits one second before filling the star gauge. The reward animation is handed to the
	/// PlayMaker FSM only when a reward was just earned.
	/// </summary>
	private IEnumerator MainSequence()
	{
		yield return new WaitForSeconds(1f);
		
		starGauge.WinPopupSetStar(getStar);

		if (isRewardAvaliable)
		{
			this.GetComponent<PlayMakerFSM>().SendEvent("StartRewardSequence");
		}
		
		yield return null;
	}



	/// <summary>
	/// Fills each reward slot from the level's three icon keys. When all three keys are null or
	/// empty, it hides the reward group and moves the title and score into the freed space.
	/// </summary>
	private void SetupRewardsIcon()
	{
		int currentLevel = LevelDataManager.GetSelectedLevelData().id;
		string reward1stString;
		string reward2ndString;
		string reward3rdString;
		InventoryManager.Instance.GetLevelRewardsIcons(currentLevel, out reward1stString, out reward2ndString, out reward3rdString);

		FilteringItemSlotCondition(reward1stString, currentLevel, 1);
		FilteringItemSlotCondition(reward2ndString, currentLevel, 2);
		FilteringItemSlotCondition(reward3rdString, currentLevel, 3);

		// If there's no any rewards, hide reward frame
		if(string.IsNullOrEmpty(reward1stString) && string.IsNullOrEmpty(reward2ndString) && string.IsNullOrEmpty(reward3rdString)) {
			Transform RewardSlot = transform.Find("Anim/Content/TopGrp/RewardGrp");
			RewardSlot.gameObject.SetActive(false);

			// 調整 title 及 成績嘅高度
			titleText.transform.localPosition = new Vector3(0, -133, titleText.transform.localPosition.z);

			scoreText.transform.localPosition = new Vector3(0, 30f, scoreText.transform.localPosition.z);

			return;
		}
		
	}

	/// <summary>
	/// slot is 1-based and picks the child named RewardSlot1 to RewardSlot3. There are four
	/// outcomes: no icon hides everything; unclaimed shows a bare icon; claimed earlier shows the
	/// icon with a check mark; claimed on this play shows the particle and records the slot in
	/// playCheckMarks for the reward sequence.
	/// </summary>
	private void FilteringItemSlotCondition(string iconString, int level, int slot) {

		Transform RewardSlot = transform.Find("Anim/Content/TopGrp/RewardGrp");

		Transform itemSlot = RewardSlot.transform.Find("RewardSlot" + slot + "/itemnode");
		Transform checkMarkSlot = RewardSlot.transform.Find("RewardSlot" + slot + "/checkmark");
		Transform EffectParticle = itemSlot.FindChild("particle");

		if(!string.IsNullOrEmpty(iconString)) {

			// Show icon
			itemSlot.FindChild("item").GetComponent<SpriteRenderer>().sprite = SpriteManager.GetSpriteByKey(iconString, SpriteManager.Category.Item);

			if(InventoryManager.Instance.IsLevelRewardClaimed(level, slot)) {

				if(InventoryManager.Instance.IsJustClaimedLevelReward(level, slot)) {

					// Hide check mark, play effect
					itemSlot.gameObject.SetActive(true);
					checkMarkSlot.gameObject.SetActive(false);
					EffectParticle.gameObject.SetActive(true);

					// slot 1..3 maps to index 0..2.
					playCheckMarks[slot - 1] = true;

				} else {

					// If alread claimed in previous level, show icon with check mark
					itemSlot.gameObject.SetActive(true);
					checkMarkSlot.gameObject.SetActive(true);
					EffectParticle.gameObject.SetActive(false);

					// change second frame color back to white.
					itemSlot.FindChild("item").GetComponent<SpriteRenderer>().color = Color.white;
				}
				
			} else {

				// Show icon
				itemSlot.gameObject.SetActive(true);
				checkMarkSlot.gameObject.SetActive(false);
				EffectParticle.gameObject.SetActive(false);
			}
			
		} else {
			// Hide icon
			itemSlot.gameObject.SetActive(false);
			checkMarkSlot.gameObject.SetActive(false);
			EffectParticle.gameObject.SetActive(false);
		}

	}

	public override void Update()
	{
		base.Update();
		// Reads back the number that the running-text animation currently displays. Comma, dot and
		// space are stripped so that the "#,0" group separator does not break int.Parse.
		int score = int.Parse(scoreText.text.Replace(",", string.Empty).Replace(".", string.Empty).Replace(" ", string.Empty));
		if (score != currentScore)
		{
			currentScore = score;
		}

		showButton ();

		// Show new item popup after gold reward finished
		UpdateShowNewItemPopup ();
	}

	/// <summary>
	/// Shows at most one description popup at a time. The first unseen item is taken and the loop
	/// breaks. When no unseen item remains, the flag is turned off so the inventory is no longer
	/// polled every frame.
	/// </summary>
	private void UpdateShowNewItemPopup()
	{
		if(!isReadyToShowUnseenItems || stuffDescPopup != null)
			return;

		bool isPopupSpawn = false; 

		foreach(Inventory.Item unseenItem in InventoryManager.Instance.UnseenItems()) {

			isPopupSpawn = true;
			
			stuffDescPopup = (StuffDescriptionPopup)PopupManager_uGUI.inst.SpawnPopup("StuffDescriptionPopup");
			stuffDescPopup.SetOnBuyCallback(OnCloseStuffDescription);
			stuffDescPopup.SetItem(unseenItem);
			stuffDescPopup.ShowNewStuffSign(true);

			break;
			
		}

		// Set false if no unseen item
		if(!isPopupSpawn)
			isReadyToShowUnseenItems = false;
	}

	/// <summary>
	/// Popping the shown item means the next Update offers the following unseen item, if there is
	/// one. Clearing stuffDescPopup is what lets UpdateShowNewItemPopup run again.
	/// </summary>
	private void OnCloseStuffDescription()
	{
		// pop unseen item
		if(InventoryManager.Instance.UnseenItemCount() > 0)
			InventoryManager.Instance.PopUnseenItem();

		// remove callback to prevent from multiple time call
		stuffDescPopup.SetOnBuyCallback(OnCloseStuffDescription, true);

		// close popup
		stuffDescPopup.ClosePopup();
		stuffDescPopup = null;
	}

	public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
	{

		// Input is swallowed while the popup is being destroyed or a description popup is on top.
		if (toDestroy || stuffDescPopup != null)
		{
			return false;
		}
		
		if (LoginHelper.GetInstance().IsLoggingIn())
		{
			return false;
		}

		// Any press skips the wait: buttons and unseen-item popups are released on the next
		// Update.
		if (pressed) {
			isReadyToShowButton = true;
			isReadyToShowUnseenItems = true;
		}

		if (buttonNext != null && buttonNext.ProcessInput(pressed, hold, released, ray))
		{
			SceneManager.inst.LoadScene("LevelSelect");
			return true;
		}
		if (buttonRetry != null && buttonRetry.ProcessInput(pressed, hold, released, ray))
		{
			AudioManager.inst.FadeOutBGM ();
			// The popup despawns itself before the retry popup is spawned, so the two are never
			// open together.
			PopupInSceneManager.inst.DespawnPopup (this);
			PopupInSceneManager.inst.SpawnPopup (PopupType.BriefPopup, "RetryInstant");
			return true;
		}

		if (friendPanel != null && friendPanel.ProcessInput(pressed, hold, released, ray)){
			return true;
		}

		return false;

	}

	public void LoginSucccess(string param) {
		if (friendPanel != null)
		{
			friendPanel.SetLevelId (LevelDataManager.GetSelectedLevelData().id);
		}
	}

	IEnumerator WaitToShowHighScoreBadge(float delay)
	{
		yield return new WaitForSeconds(delay);
		HightScoreBadge.Initialize();
	}

	/// <summary>
	/// Runs once per raise of isReadyToShowButton, because the flag is cleared below. Retry
	/// handling has three cases: a sequence event controls its display; a level that was just
	/// passed hides and disables it and centres Next at half the screen width; otherwise it is
	/// enabled. Next is enabled in every case.
	/// </summary>
	public void showButton()
	{
		if (!isReadyToShowButton)
			return;

			// replay animation
		if (SequenceManager.IsAssetShouldPlayFromSequenceEvent( buttonRetry.transform,
		                                              "SummaryWinPopup",
		                                              UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId())) {
			SequenceManager.SetDisplayForAsset(buttonRetry.transform,
				"SummaryWinPopup",
				UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId());
		}
		else if (UserItemHandler.GetInstance().Controller.IsJustPassLevel == true)
		{
			buttonRetry.SetShow(false, 0);
			buttonRetry.EnableButton(false);
			buttonRetry.transform.gameObject.SetActive(false);
			buttonRetry.GetComponent<BoxCollider2D>().enabled = false;

			buttonNext.transform.position = new Vector3(Screen.width/2,buttonNext.transform.position.y,buttonNext.transform.position.z);
		}
		else{
			buttonRetry.EnableButton(true);
			buttonRetry.Initialize();
			buttonRetry.GetComponent<BoxCollider2D>().enabled = true;
		}
		
		isReadyToShowButton = false;

		buttonNext.EnableButton(true);
		buttonNext.Initialize();
		buttonNext.GetComponent<BoxCollider2D>().enabled = true;
	}

	/// <summary>
	/// Waits NEXTBUTTON_DELAY (2 s) before enabling Next and clearing the show flag.
	/// </summary>
	IEnumerator startShowNextButton()
	{
		yield return new WaitForSeconds(NEXTBUTTON_DELAY);

		isReadyToShowButton = false;
		
		buttonNext.EnableButton(true);
		buttonNext.Initialize();
	}

	public void ShowCharacter(bool show = true) {
		
		MainAnim.SetBool("ShowCharacter", show);
	}

	/// <summary>
	/// A slot counts only when its reward was claimed on this play and the star count reaches the
	/// slot number. For example, with getStar 2 and only slot 3 just claimed, every string is
	/// nulled and the method returns false.
	/// </summary>
	private bool IsRewardAvailable()
	{
		// check if all 3 of rewards are null or not just claimed, return false, otherwise return true.
		int currentLevel = LevelDataManager.GetSelectedLevelData().id;
		string reward1stString;
		string reward2ndString;
		string reward3rdString;
		InventoryManager.Instance.GetLevelRewardsIcons(currentLevel, out reward1stString, out reward2ndString, out reward3rdString);

		if(!InventoryManager.Instance.IsJustClaimedLevelReward(currentLevel, 1) || getStar < 1) {
			reward1stString = null;
		}
		if(!InventoryManager.Instance.IsJustClaimedLevelReward(currentLevel, 2) || getStar < 2) {
			reward2ndString = null;
		}
		if(!InventoryManager.Instance.IsJustClaimedLevelReward(currentLevel, 3) || getStar < 3) {
			reward3rdString = null;
		}

		if(string.IsNullOrEmpty(reward1stString) && string.IsNullOrEmpty(reward2ndString) && string.IsNullOrEmpty(reward3rdString)) {
			return false;
		}

		return true;
	}


	/// <summary>
	/// One flag per reward slot, indexed 0..2. They are set in FilteringItemSlotCondition.
	/// </summary>
	private bool[] playCheckMarks = new bool[3];
	/// <summary>
	/// i is zero-based; any value outside 0..2 throws IndexOutOfRangeException.
	/// </summary>
	public bool IsRewardWillPlayOnThisSlot(int i)
	{
		UnityEngine.Debug.Log(playCheckMarks[i]);
		return playCheckMarks[i];
	}

	/// <summary>
	/// Has the same effect as a press in ProcessInput: buttons appear on the next Update and
	/// unseen-item popups start.
	/// </summary>
	public void PlayMakerSetReadyToShowButton()
	{
		isReadyToShowButton = true;
		isReadyToShowUnseenItems = true;
	}
}
