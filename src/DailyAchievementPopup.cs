/*
 * Builds a two-tab popup of DailyAchievementSlot rows cloned from one prefab in Start: one row per
 * achievement from AchievementManager and up to three rows from the player's daily quests. Each
 * frame it counts down to the longest quest end time, and once that passes it rotates quests,
 * rebinds the quest slots and reports daily-active counts to CollectiveManager. Tab handlers
 * refresh their slots and set the title text, and saveDataToCollectiveCenter reads that title to
 * tell which tab is shown and to skip logging the same view twice. Notification badges show how
 * many quests and achievements are ready to claim.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static PlayerData;
using System.Linq;


public class DailyAchievementPopup : BasePopup_uGUI
{
	#region Properties
	[SerializeField]
	private Transform SlotPrefab;
	[SerializeField]
	private Transform ContentGroup;
	[SerializeField]
	private Transform DailyQuestContentGroup;
	[SerializeField]
	private Text DailyQuestTimeText;
	[SerializeField]
	private ScrollRect ScrollRectObj;
	[SerializeField]
	private RectTransform ScrollArea;
	[SerializeField]
	private Button CloseButton;
	[SerializeField]
	private Button AchieveTab;
	[SerializeField]
	private Button DailyTab;
	[SerializeField]
	private GameObject DailyQuestNotificationIcon;
	[SerializeField]
	private GameObject AchievementNotificationIcon;
	[HideInInspector]
	public UnityEngine.Events.UnityAction<bool> OnShowHidePopUpCallBack;
	private bool IsNoLimit;
	private int maxInventorySlot;
	private List<DailyAchievementSlot> achievementSlots;
	private List<DailyAchievementSlot> questSlots;
	
	/// <summary>
	/// SetupScrollArea multiplies this by the row count to get the content height; slot positions
	/// use their own literal 140 spacing.
	/// </summary>
	private int rowHeight = 140;
	/// <summary>
	/// More achievements than this enable scrolling; at or below it the content is pinned to the
	/// top.
	/// </summary>
	private int maximumRowWithoutScrolling = 3;

	private Text titleText;
	private Text questDescriptionTitleText;

	/// <summary>
	/// Last value passed to OnPopupShowHide; tab views are logged only while this is true.
	/// </summary>
	private bool currentDisplayStatus;
	/// <summary>
	/// Set at the end of Start, once both slot lists exist; saveDataToCollectiveCenter does nothing
	/// until then.
	/// </summary>
	private bool isInit;

	#endregion

	#region Event Functions
	public override void Init()
	{
		base.Init();

		// These text references are required by SetTabText and saveDataToCollectiveCenter, so Init
		// must run before any tab is selected.
		titleText = transform.FindChild("RootContainer/MainPopup/TitleGrp/Text").GetComponent<Text>();
		questDescriptionTitleText = transform.FindChild("RootContainer/MainPopup/DailyQuestGrp/TimerGrp/Text").GetComponent<Text>();
	}

	/// <summary>
	/// Title text of the tab last logged; cleared on hide so reopening the same tab counts as a new
	/// view.
	/// </summary>
	string lastTabShow = string.Empty;
	public override void Activate()
	{
		base.Activate();
		UpdateNotification();
	}

	public override void Deactivate()
	{
		base.Deactivate();
	}

	private void Start()
	{
		SetupAchievementSlot();
		SetupDailyQuestSlot();

		isInit = true;
	}

	private void Update()
	{
		if (DailyQuestTimeText != null)
		{
			// A negative span means the longest quest period has ended.
			TimeSpan timeRemain = DailyQuestManager.GetLongestQuestEndTime() - DateTime.Now.ToUniversalTime();

			if (timeRemain < TimeSpan.Zero)
			{
				// Timmer is reach zero - time to create new quest here
				//NEW quest save data to system here
				DailyQuestManager.UpdateQuestRotation();

				//Update quest
				SetUpNewQuestToSlot();

				//Send collective data
				CollectionData data = CollectiveManager.GetCollectivePlayerData().Find(c => c.Id == "CDID0045");
				// The first Collected value of each entry serves as the current and highest
				// daily-active counts, defaulting to 0 when the entry is missing.
				CollectionData data1 = CollectiveManager.GetCollectivePlayerData().Find(c => c.Id == "CDID0046");
				
				var numberAmountOfDailyActive = data != null ? data.Values[0].Collected : 0;
				var numberOfHighestDailyActive = data1 != null ? data1.Values[0].Collected : 0;

				// Example: current 4 and highest 4 sends DailyActive 5, and since 5 > 4 also
				// HighestDailyActive 5.
				numberAmountOfDailyActive += 1;
				CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.DailyActive,
															string.Empty,
															numberAmountOfDailyActive,
															true,
															false);

				if(numberAmountOfDailyActive > numberOfHighestDailyActive)
				{
					CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.HighestDailyActive,
														string.Empty,
														numberAmountOfDailyActive,
														true,
														true);
				}
			}

			// Example: 1h 5m 30.4s remaining shows 01:05:31 because seconds get one added; Hours
			// is only the hour component, so whole days are not shown.
			DailyQuestTimeText.text = timeRemain.Hours.ToString("00") + ":" +
										timeRemain.Minutes.ToString("00") + ":" +
										 (timeRemain.Seconds + 1).ToString("00");
		}
	}

	public void OnDailyTabSelected()
	{
		//Update daily quest
		SetUpNewQuestToSlot();
		// Must run before saveDataToCollectiveCenter, which identifies the tab from the title text
		// set here.
		SetTabText(0);

		if (currentDisplayStatus)
		{
			saveDataToCollectiveCenter();
		}
	}

	public void OnAchievementTabSelected()
	{
		//Update acheivement slot
		StartCoroutine(UpdateAchievementSlot());
		SetTabText(1);

		if (currentDisplayStatus)
		{
			saveDataToCollectiveCenter();
		}

		// Sorting reads each slot's ready state as it stands at this moment.
		ReArrangeAchievementForReadyToClaim();
	}

	public void OnPopupShowHide(bool show)
	{
		UpdateNotification();

		if (OnShowHidePopUpCallBack != null)
		{
			OnShowHidePopUpCallBack(show);
		}

		currentDisplayStatus = show;
		if(show == false)
		{
			lastTabShow = string.Empty;
		}
	}

	#endregion

	#region Private Functions
	private void SetupAchievementSlot()
	{
		// Anchors are set on the prefab itself so every clone is anchored to the top-left of its
		// content.
		achievementSlots = new List<DailyAchievementSlot>();
		((RectTransform)SlotPrefab.transform).anchorMin = new Vector3(0, 1);
		((RectTransform)SlotPrefab.transform).anchorMax = new Vector3(0, 1);

		int index = 0;

		foreach (var achievement in AchievementManager.AchievementDataList.AchievementList)
		{
			// Each clone goes at x 250, y = -70 - 140 * index, so index 0 sits at -70 and index 2
			// at -350.
			Transform slot = Instantiate(SlotPrefab, Vector3.zero, Quaternion.identity) as Transform;
			DailyAchievementSlot achievementSlot = slot.GetComponent<DailyAchievementSlot>();

			((RectTransform)(slot).transform).anchoredPosition = new Vector3(250f, -70 + -140 * index);


			//Get text for button and reward panel
			Text buttonText = achievementSlot.transform.FindChild("Container/ButtonGrp/Container/Text").GetComponent<Text>();
			buttonText.text = Localization.T("DailyQuestSlotButton");

			Text rewardText = achievementSlot.transform.FindChild("Container/RewardPanel/Text").GetComponent<Text>();
			rewardText.text = Localization.T("DailyQuestSlotRewardText");
			achievementSlot.SetupAchievement(achievement);
			// worldPositionStays false keeps the anchoredPosition set above relative to
			// ContentGroup.
			slot.transform.SetParent(ContentGroup.transform, false);
			achievementSlot.SetClaimRewardCallback(OnClickAchievementReward);
			achievementSlots.Add(achievementSlot);
			index++;
		}

		SetupScrollArea();
	}


	void ReArrangeAchievementForReadyToClaim()
	{
		int index = 0;

		// With nothing to claim, slots return to GetId order; otherwise OrderByDescending on the
		// bool puts ready slots first, and LINQ's stable sort keeps the previous order within each
		// group.
		if(GetReadyAchieveCount() <= 0)
		{
			//Arrange the slot by ID
			achievementSlots = achievementSlots.OrderBy(s => s.GetId()).ToList();
		}
		else
		{
			//Rearrange the slot to the top by Ready To Claim
			achievementSlots = achievementSlots.OrderByDescending(s => s.IsReadyToClaimReward()).ToList();
		}

		// Reapplies the same position formula used at setup to the new order.
		foreach (var slot in achievementSlots)
		{
			((RectTransform)(slot).transform).anchoredPosition = new Vector3(250f, -70 + -140 * index);

			index++;
		}
	}

	private void SetupDailyQuestSlot()
	{
		questSlots = new List<DailyAchievementSlot>();

		int index = 0;

		foreach (var questData in DailyQuestManager.GetPlayerQuestData())
		{
			DailyQuest questDB = DailyQuestManager.GetQuestById(questData.Id);

			Transform slot = Instantiate(SlotPrefab, Vector3.zero, Quaternion.identity) as Transform;
			DailyAchievementSlot questSlot = slot.GetComponent<DailyAchievementSlot>();

			questSlot.SetupDailyQuest(questDB);

			slot.transform.SetParent(DailyQuestContentGroup.transform, false);
			questSlot.SetClaimRewardCallback(OnClickDailyQuestReward);

			//Get text for button and reward panel
			Text buttonText = questSlot.transform.FindChild("Container/ButtonGrp/Container/Text").GetComponent<Text>();
			buttonText.text = Localization.T("DailyQuestSlotButton");

			Text rewardText = questSlot.transform.FindChild("Container/RewardPanel/Text").GetComponent<Text>();
			rewardText.text = Localization.T("DailyQuestSlotRewardText");

			questSlots.Add(questSlot);

			index++;

			// No more than three quest slots are created, however many quests the player data
			// holds.
			if (index >= 3) break;

		}

		// Sizes the scroll area from the achievement count, not from the number of quest slots.
		SetupScrollArea();
	}

	public void SetUpNewQuestToSlot()
	{
		// Before Start has built the slots there is nothing to rebind.
		if (questSlots == null)
			return;

		int index = 0;
		foreach (var questData in DailyQuestManager.GetPlayerQuestData())
		{
			// A quest id missing from the definition list gives null, which is passed on to
			// SetupDailyQuest.
			DailyQuest questDB = DailyQuestManager.DailyQuestDataList.DailyQuestList.Find((q) => q.Id == questData.Id); //Get quest ID from player data. Then search quest data to get the price and reward

			// Requires the player quest list to yield no more entries than slots were created,
			// since the indexer throws when index reaches questSlots.Count.
			DailyAchievementSlot questSlot = questSlots[index];
			questSlot.SetupDailyQuest(questDB);

			index++;

			if (index >= 3) break;
		}
	}

	private IEnumerator UpdateAchievementSlot()
	{
		if (achievementSlots == null)
			yield break;

		foreach (DailyAchievementSlot slot in achievementSlots)
		{
			slot.UpdateAchievement();
			// Yielding 0 waits one frame between slot updates.
			yield return 0;
		}
	}

	private void UpdateDailyQuestSlot()
	{
		if (questSlots == null)
			return;

		foreach (DailyAchievementSlot slot in questSlots)
		{
			slot.UpdateDailyQuest();
		}
	}

	private void OnClickDailyQuestReward()
	{

		// Claiming a quest reward rotates quests at once and rebinds the slots before the badges
		// are recounted.
		DailyQuestManager.UpdateQuestRotation();
		SetUpNewQuestToSlot();
		UpdateNotification();

	}

	private void OnClickAchievementReward()
	{
		UpdateNotification();
	}

	private void ShowCloseButton(bool show = true)
	{
		Animator animator = CloseButton.GetComponent<Animator>();
		// Reads animator layer 1; a trigger is set only when that layer is not already in or
		// moving to the target state, so repeated calls do not queue triggers.
		AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(1);

		if (show)
		{
			if (!(stateInfo.IsName("Show") || stateInfo.IsName("Showing")))
				animator.SetTrigger("Show");
		}
		else
		{
			if (!(stateInfo.IsName("Hide") || stateInfo.IsName("Hiding")))
				animator.SetTrigger("Hide");
		}
	}

	private void SetupScrollArea()
	{
		int number = AchievementManager.AchievementDataList.AchievementList.Count;

		if (number > maximumRowWithoutScrolling)
		{
			ScrollRectObj.enabled = true;
		}
		else
		{
			ScrollArea.anchoredPosition = new Vector2(ScrollArea.anchoredPosition.x, 0);
			ScrollRectObj.enabled = false;
		}

		// Example: 5 achievements gives a 700-high content with scrolling on; 3 gives 420 with
		// scrolling off.
		ScrollArea.sizeDelta = new Vector2(ScrollArea.sizeDelta.x, number * rowHeight);
	}

	private void SetTabText(int tab)
	{
		switch (tab)
		{
			case (int)DailyAchievementTab.Daily:
				titleText.text = Localization.T("DailyQuestTitle");
				// Only the daily tab sets the description title; the achievement tab leaves it as
				// it was.
				questDescriptionTitleText.text = Localization.T("DailyQuestTitleDescription");
				break;
			case (int)DailyAchievementTab.Achievement:
				titleText.text = Localization.T("AchievementTitle");
				break;
			default:
				break;
		}
	}

	public void ForceOpenDailyQuest()
	{
		// Opens the tab by sending ForceClick to the tab's PlayMakerFSM rather than calling a
		// handler directly.
		DailyTab.GetComponent<PlayMakerFSM>().SendEvent("ForceClick");
	}

	public void ForceOpenAchievement(string id)
	{
		AchieveTab.GetComponent<PlayMakerFSM>().SendEvent("ForceClick");

		foreach (DailyAchievementSlot slot in achievementSlots)
		{
			if (slot.GetId() != id)
				continue;

			RectTransform contentRect = (RectTransform)slot.transform.parent;
			RectTransform slotRect = (RectTransform)slot.transform;

			Vector2 anchoredPosition = contentRect.anchoredPosition;
			// Scrolls the content to the slot: a slot at y -350 sets the content y to 350 - 140 =
			// 210.
			contentRect.anchoredPosition = new Vector2(anchoredPosition.x, -slotRect.anchoredPosition.y - 140);
			return;
		}
	}

	public void PlayLocatorSlotAnimation(string id)
	{
		foreach (DailyAchievementSlot slot in achievementSlots)
		{
			if (slot.GetId() != id)
				continue;

			// Only the first slot with a matching id is animated, after a 0.5 second delay.
			StartCoroutine(DelayLocatorAnimation(slot));
			return;
		}
	}

	private IEnumerator DelayLocatorAnimation(DailyAchievementSlot slot)
	{
		yield return new WaitForSeconds(0.5f);
		slot.transform.FindChild("Container/RewardPanel/ItemGrp").GetComponent<Animation>().Play("Locator_acheivement_animation");

	}
	#endregion

	#region Notification
	private int GetReadyQuestCount()
	{
		return DailyQuestManager.GetNumberOfQuestReadyToClaim();
	}

	private int GetReadyAchieveCount()
	{
		return AchievementManager.GetAchievementReadyToClaim();
	}

	public void UpdateNotification()
	{
		SetDailyQuestNotification(GetReadyQuestCount());
		SetAchievementNotification(GetReadyAchieveCount());
	}

	private void SetDailyQuestNotification(int num)
	{
		// The badge hides at zero, but the counter text is still written.
		bool isShow = (num > 0);

		DailyQuestNotificationIcon.SetActive(isShow);
		DailyQuestNotificationIcon.transform.FindChild("image/counter").GetComponent<Text>().text = num.ToString();
	}

	private void SetAchievementNotification(int num)
	{
		bool isShow = (num > 0);

		AchievementNotificationIcon.SetActive(isShow);
		AchievementNotificationIcon.transform.FindChild("image/counter").GetComponent<Text>().text = num.ToString();
	}

	
	#endregion

	#region Analysis data
	private void saveDataToCollectiveCenter()
	{
		// UTC day string used as the per-day key for the same-day view events.
		string today = DateTime.UtcNow.ToString("dd:MM:yyyy");

		bool isViewQuest = false; //Otherwise is viewing Check.

		// Re-showing the tab last logged sends nothing; lastTabShow is cleared only when the popup
		// hides.
		if (string.Equals(lastTabShow, titleText.text))
		{
			return;
		}

		if(!isInit)
		{
			return;
		}

		// The tab is identified by comparing against the localized daily title; any other title
		// counts as an achievement view.
		if (string.Equals(titleText.text, Localization.T("DailyQuestTitle")))
		{
			CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.TotalAmountOfQuestViewOnTheSameDay,
															today,
															1,
															false,
															true);

			CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.LifetimeAmountOfQuestView,
														string.Empty,
														1,
														false,
														true);

			isViewQuest = true;
		}
		else
		{
			CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.TotalAmountOfAchievementViewOnTheSameDay,
															today,
															1,
															false,
															true);

			CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.LifetimeAmountOfAchievementView,
														string.Empty,
														1,
														false,
														true);
		}

		// Recorded before the analytics call, so a repeat selection of this tab returns early next
		// time.
		lastTabShow = titleText.text;
		sendDataToAnalytic(isViewQuest);
	}

	private void sendDataToAnalytic(bool isViewQuest)
	{
		string today = DateTime.UtcNow.ToString("dd:MM:yyyy");

		int amountOfViewOnTheSameDay = 0;
		int lifeTimeView = 0;
		int claimable = 0;


		if (isViewQuest)
		{
			// Counts are read back after the events above were sent; claimable counts quest slots
			// whose CanSlotClaimReward is true.
			amountOfViewOnTheSameDay = CollectiveManager.CountCollectionDataById("CDID0067", today);
			lifeTimeView = CollectiveManager.CountCollectionDataById("CDID0068", null);
			claimable = questSlots.Count(x => x.CanSlotClaimReward);

			//Send it to analytic
			AnalyticsHelper.getInstance().ViewQuest(amountOfViewOnTheSameDay,
										lifeTimeView,
										claimable);
		}
		else
		{
			// The achievement branch sends only view counts, with no claimable figure.
			amountOfViewOnTheSameDay = CollectiveManager.CountCollectionDataById("CDID0069", today);
			lifeTimeView = CollectiveManager.CountCollectionDataById("CDID0070", null);

			//Send it to analytic
			AnalyticsHelper.getInstance().ViewAchievement(amountOfViewOnTheSameDay,
										lifeTimeView);
		}
	}
	#endregion
}
