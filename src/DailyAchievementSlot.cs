using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the daily quest and achievement popup, for either an achievement or a daily quest:
/// name, description, progress towards the goal and the reward. Its button claims the reward,
/// gives the item, and then calls the popup back.
/// </summary>
public class DailyAchievementSlot : MonoBehaviour
{
	private const string NAME_PATH = "Container/TitleText";
	private const string DESCRIPTION_PATH = "Container/DescriptionText";
	private const string PROGRESS_PATH = "Container/ProgressText";
	private const string REWARD_IMAGE_PATH = "Container/RewardPanel/ItemGrp/Image";
	private const string CLAIM_BUTTON_PATH = "Container/ButtonGrp";

	private Achievement achievement;
	private DailyQuest dailyQuest;
	private Action claimRewardCallback;
	private bool isClaimListened;

	public bool CanSlotClaimReward { get; private set; }

	public void SetupAchievement(Achievement achievement)
	{
		// A slot holds either an achievement or a daily quest, never both. Every method checks the
		// achievement first.
		this.achievement = achievement;
		this.dailyQuest = null;
		UpdateAchievement();
	}

	public void SetupDailyQuest(DailyQuest dailyQuest)
	{
		this.dailyQuest = dailyQuest;
		this.achievement = null;
		UpdateDailyQuest();
	}

	public void SetClaimRewardCallback(Action callback)
	{
		claimRewardCallback = callback;

		// The listener is added only once, and replacing the callback does not add another. If the
		// button is not found, the next call tries again.
		if (!isClaimListened)
		{
			Button claimButton = getComponentAt<Button>(CLAIM_BUTTON_PATH);
			if (claimButton != null)
			{
				claimButton.onClick.AddListener(claimReward);
				isClaimListened = true;
			}
		}
	}

	public string GetId()
	{
		if (achievement != null)
			return achievement.Id;

		return dailyQuest != null ? dailyQuest.Id : string.Empty;
	}

	public bool IsReadyToClaimReward()
	{
		if (achievement != null)
			return AchievementManager.IsRewardReadyToClaim(achievement);

		return dailyQuest != null && DailyQuestManager.IsRewardReadyToClaim(dailyQuest);
	}

	/// <summary>
	/// Shows the level the player works towards; its goal fills the description.
	/// </summary>
	public void UpdateAchievement()
	{
		if (achievement == null)
			return;

		AchievementLevel level = AchievementManager.GetAchievementUnlockedLevel(achievement);
		int goal = level != null ? level.GoalPoint : 0;

		setText(NAME_PATH, localize(achievement.Id + "_Name", achievement.Id));
		// The "{0}" in the localized description is replaced with the goal of the level being
		// worked towards.
		setText(DESCRIPTION_PATH, localize(achievement.Id + "_Description", string.Empty).Replace("{0}", goal.ToString()));
		setProgress(AchievementManager.GetCurrentAchievementProgress(achievement), goal);
		setReward(level != null ? level.RewardId : string.Empty);
		setClaimable(IsReadyToClaimReward());
	}

	public void UpdateDailyQuest()
	{
		if (dailyQuest == null)
			return;

		// The first collective quest with a goal of 0 or more gives the goal and event value. If
		// there is none, the goal is 0 and the event value is empty.
		CollectiveQuest goalQuest = dailyQuest.CollectiveQuestList != null ? dailyQuest.CollectiveQuestList.Find(q => q.GoalPoint >= 0) : null;
		int goal = goalQuest != null ? goalQuest.GoalPoint : 0;
		string eventValue = goalQuest != null && goalQuest.EventValue != null ? goalQuest.EventValue : string.Empty;

		setText(NAME_PATH, localize(dailyQuest.Id + "_Name", dailyQuest.Name));
		setText(DESCRIPTION_PATH, localize(dailyQuest.Id + "_Description", dailyQuest.Description).Replace("{0}", eventValue));
		setProgress(DailyQuestManager.GetCurrentDailyQuestProgress(dailyQuest), goal);
		setReward(dailyQuest.RewardId);
		setClaimable(IsReadyToClaimReward());
	}

	private void claimReward()
	{
		// The check runs again on every click, so a second click after a claim gives nothing.
		if (!IsReadyToClaimReward())
			return;

		if (achievement != null)
		{
			// The level is chosen by the count of rewards already claimed, so it is read before
			// the claim is recorded.
			AchievementLevel level = getClaimedLevel();
			AchievementManager.SetClaimedReward(achievement);
			if (level != null && !string.IsNullOrEmpty(level.RewardId))
			{
				InventoryManager.Instance.GiveDailyAchievementRewards(level.RewardId, "Achievement");
			}
			UpdateAchievement();
		}
		else
		{
			DailyQuestManager.SetClaimedReward(dailyQuest);
			if (!string.IsNullOrEmpty(dailyQuest.RewardId))
			{
				InventoryManager.Instance.GiveDailyAchievementRewards(dailyQuest.RewardId, "Quest");
			}
			UpdateDailyQuest();
		}

		// This runs after either branch, once the slot has been refreshed, and before the popup's
		// callback.
		InventoryManager.Instance.SetDirty();

		if (claimRewardCallback != null)
		{
			claimRewardCallback();
		}
	}

	/// <summary>
	/// The oldest level reached whose reward is not claimed yet, the one a claim pays out.
	/// </summary>
	private AchievementLevel getClaimedLevel()
	{
		PlayerData.AchievementUserData userData = AchievementManager.GetPlayerAchievementData().Find(a => a.Id == achievement.Id);
		int claimed = userData != null ? userData.RewardsClaimed : 0;

		// Once every level's reward has been claimed, or the achievement has no levels, there is
		// nothing to pay out.
		if (achievement.AchievementAchievementLevel == null || claimed >= achievement.AchievementAchievementLevel.Count)
			return null;

		// The claimed count is the index of the next level. For example, with 2 rewards claimed,
		// the third level ([2]) is paid.
		return achievement.AchievementAchievementLevel[claimed];
	}

	private void setProgress(long progress, int goal)
	{
		// Progress is capped at the goal, and a negative goal counts as 0 for the cap. For
		// example, progress 7 with goal 5 shows "5/5".
		setText(PROGRESS_PATH, Math.Min(progress, (long)Math.Max(goal, 0)) + "/" + goal);
	}

	private void setReward(string rewardId)
	{
		Image rewardImage = getComponentAt<Image>(REWARD_IMAGE_PATH);
		// An empty reward id leaves the previous sprite in place.
		if (rewardImage != null && !string.IsNullOrEmpty(rewardId))
		{
			rewardImage.sprite = SpriteManager.GetSpriteByKey(InventoryManager.Instance.GetIconSpriteFromId(rewardId), SpriteManager.Category.Item);
		}
	}

	private void setClaimable(bool claimable)
	{
		CanSlotClaimReward = claimable;

		Button claimButton = getComponentAt<Button>(CLAIM_BUTTON_PATH);
		if (claimButton != null)
		{
			claimButton.interactable = claimable;
		}
	}

	private void setText(string path, string text)
	{
		Text label = getComponentAt<Text>(path);
		if (label != null)
		{
			label.text = text;
		}
	}

	private T getComponentAt<T>(string path) where T : Component
	{
		// Paths are relative to this slot. A missing node gives null, and every setter then does
		// nothing.
		Transform node = transform.FindChild(path);
		return node != null ? node.GetComponent<T>() : null;
	}

	private static string localize(string key, string fallback)
	{
		string text = Localization.T(key);
		// The key itself or an empty result means there is no translation, so the fallback is
		// used.
		return string.IsNullOrEmpty(text) || text == key ? fallback : text;
	}
}
