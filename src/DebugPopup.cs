/*
 * Debug side popup whose buttons change or inspect game state: forcing a win or loss, unlocking or
 * relocking levels, refilling hearts, granting gold, toggling server-failure simulation and
 * posting sample Facebook feeds. Start sets the two switches from the current state and clones
 * buttonWin1 into two extra buttons for the request-center calls. ProcessInput offers the press to
 * each button in a fixed order and acts on the one that takes it. Several actions despawn the
 * popup and push a Resume, Win or Lose message to the game scene manager. The image check walks
 * levels, chapters, sticks, achievements and daily quests, collecting and logging each feed image
 * that FacebookFeedHelper reports as absent.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using GameScenes;

public class DebugPopup : SnapSidePopup
{
	
	public TALLANOR.Button2D buttonDebugConsole;
	public TALLANOR.Button2D buttonWin1;
	public TALLANOR.Button2D buttonWin2;
	public TALLANOR.Button2D buttonWin3;
	public TALLANOR.Button2D buttonFail;
	public TALLANOR.Button2D buttonUnlocked;
	public TALLANOR.Button2D buttonFB;
	public TALLANOR.Button2D buttonRefillHeart;  
	public TALLANOR.Button2D buttonSync;  
	public TALLANOR.Button2D buttonResetData;  
    public TALLANOR.Button2D buttonGold;
	public TALLANOR.Button2D buttonCheckImage;

	public TALLANOR.Button2D buttonResetDataToGate95;
	public TALLANOR.Button2D buttonResetDataToGate20;
	public TALLANOR.Button2D buttonResetDataToGate35;
	public TALLANOR.Button2D buttonResetDataToGate50;
	public TALLANOR.Button2D buttonResetDataToGate65;
	public TALLANOR.Button2D buttonResetDataToGate80;

	/// <summary>
	/// Switch mirrored onto SceneManager.inst.pass2's active state; it is read in Start and written
	/// back when toggled.
	/// </summary>
	public TALLANOR.Button2DSwitch buttonCA1;	
	public TALLANOR.Button2DSwitch buttonCA3;		
	public TALLANOR.Button2DSwitch buttonCA4;	

	/// <summary>
	/// Mirrors PPLSDK.BackendHandler.SimulateFailure; both the read in Start and the write on
	/// toggle are skipped when the handler is null.
	/// </summary>
	public TALLANOR.Button2DSwitch buttonServerFail;
	/// <summary>
	/// Shows PPLSDK.HostName, set once in Start and not refreshed afterwards.
	/// </summary>
	public TextCtrl serverUrlText;	
	
	public TALLANOR.Slider Slide;

	/// <summary>
	/// Both request buttons are overwritten in Start with runtime clones of buttonWin1, so anything
	/// assigned to them in the inspector is replaced.
	/// </summary>
	public TALLANOR.Button2D buttonGetMessage;
    public TALLANOR.Button2D buttonMakeRequest;
	
	// Use this for initialization
	public override void Start ()
	{
		base.Start();

        // Starting the switch from the live object's state means the first toggle flips the real
        // state rather than a stale default.
        buttonCA1.IsOn = SceneManager.inst.pass2.activeSelf;
        if (PPLSDK.BackendHandler != null)
        {
            buttonServerFail.IsOn = PPLSDK.BackendHandler.SimulateFailure;
        }

        // The clone copies buttonWin1's object, is reparented beside it and placed at the Gate80
        // button's local position, then moved 200 units down so it sits below that button.
        buttonGetMessage = Instantiate(buttonWin1) as TALLANOR.Button2D;
        buttonGetMessage.transform.parent = buttonWin1.transform.parent;
        buttonGetMessage.transform.localPosition = buttonResetDataToGate80.transform.localPosition;
        buttonGetMessage.transform.localScale = buttonWin1.transform.localScale;
        buttonGetMessage.transform.Translate(0, -200, 0);

        // The second clone gets the same placement plus 100 units to the left, so the two extra
        // buttons do not overlap.
        buttonMakeRequest = Instantiate(buttonWin1) as TALLANOR.Button2D;
        buttonMakeRequest.transform.parent = buttonWin1.transform.parent;
        buttonMakeRequest.transform.localPosition = buttonResetDataToGate80.transform.localPosition;
        buttonMakeRequest.transform.localScale = buttonWin1.transform.localScale;
        buttonMakeRequest.transform.Translate(-100, -200, 0);

	    serverUrlText.Text = PPLSDK.HostName;

        // Registers the clones in the inherited ToShowList alongside the popup's other items.
        ToShowList.Add(buttonGetMessage);
        ToShowList.Add(buttonMakeRequest);

		toShow = true;

	}

    /// <summary>
    /// A button's ProcessInput returning true means it took the press, and the branch then acts on
    /// it; returning true here tells the caller the input was handled. Returns false when no
    /// control takes the press.
    /// </summary>
    public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
    {
        if (buttonClose != null && buttonClose.ProcessInput(pressed, hold, released, ray))
        {
            // Closing despawns the popup and then tells the game scene manager to resume, the same
            // message the heart refill sends.
            PopupInSceneManager.inst.DespawnPopup(this, false);

            MessageData data = new MessageData();

            data.To = MessageDefinition.GAMESCENE_MANAGER;
            data.From = MessageDefinition.POPUP_MANAGER;
            data.EventType = (int)GameSceneEventType.Resume;
            SceneManager.inst.PushMessageData(data);

            return true;
        }
        else if (buttonDebugConsole != null && buttonDebugConsole.ProcessInput(pressed, hold, released, ray))
        {
            // Flips the global console flag read by HUDFPS.
            if (!HUDFPS.ShowConsole)
            {
                HUDFPS.ShowConsole = true;
            }
            else
            {
                HUDFPS.ShowConsole = false;
            }

            return true;
        }
        else if (buttonUnlocked != null && buttonUnlocked.ProcessInput(pressed, hold, released, ray))
        {
            // Unlocks every level, then reloads LevelSelect so the map is rebuilt with the new
            // progress.
            UserProgressHandler.GetInstance().Controller.UnlockAllLevel();

            SceneManager.inst.LoadScene("LevelSelect", false, true);
            return true;
        }
        else if (buttonWin1 != null && buttonWin1.ProcessInput(pressed, hold, released, ray))
        {
            PopupInSceneManager.inst.DespawnPopup(this, false);

            // The board score is set to exactly the first score target before Win is sent; the
            // second and third win buttons use indexes 1 and 2, so scoreTarget needs at least
            // three entries for those buttons.
            GameSceneManager.boardManager.Score = GameSceneManager.inst.CurrentLevelData.scoreTarget[0];

            MessageData data = new MessageData();

            data.To = MessageDefinition.GAMESCENE_MANAGER;
            data.From = MessageDefinition.GAMESCENE_MANAGER;
            data.EventType = (int)GameSceneEventType.Win;
            SceneManager.inst.PushMessageData(data);

        }

        if (buttonWin2 != null && buttonWin2.ProcessInput(pressed, hold, released, ray))
        {
            PopupInSceneManager.inst.DespawnPopup(this, false);

            GameSceneManager.boardManager.Score = GameSceneManager.inst.CurrentLevelData.scoreTarget[1];

            MessageData data = new MessageData();

            data.To = MessageDefinition.GAMESCENE_MANAGER;
            data.From = MessageDefinition.GAMESCENE_MANAGER;
            data.EventType = (int)GameSceneEventType.Win;
            SceneManager.inst.PushMessageData(data);

            return true;
        }
        else if (buttonWin3 != null && buttonWin3.ProcessInput(pressed, hold, released, ray))
        {
            PopupInSceneManager.inst.DespawnPopup(this, false);

            GameSceneManager.boardManager.Score = GameSceneManager.inst.CurrentLevelData.scoreTarget[2];

            MessageData data = new MessageData();

            data.To = MessageDefinition.GAMESCENE_MANAGER;
            data.From = MessageDefinition.GAMESCENE_MANAGER;
            data.EventType = (int)GameSceneEventType.Win;
            SceneManager.inst.PushMessageData(data);

            return true;
        }
        else if (buttonFail != null && buttonFail.ProcessInput(pressed, hold, released, ray))
        {
            PopupInSceneManager.inst.DespawnPopup(this, false);

            MessageData data = new MessageData();

            data.To = MessageDefinition.GAMESCENE_MANAGER;
            data.From = MessageDefinition.GAMESCENE_MANAGER;
            data.EventType = (int)GameSceneEventType.Lose;
            SceneManager.inst.PushMessageData(data);

            return true;
        }
        else if (buttonRefillHeart != null && buttonRefillHeart.ProcessInput(pressed, hold, released, ray))
        {
            // Refills both the heart stock and the main battery, then closes and resumes the same
            // way the close button does.
            UserItemHandler.GetInstance().Controller.DebugRefillFullHeart();
            InventoryManager.Instance.DebugRefillMainBattery();

            PopupInSceneManager.inst.DespawnPopup(this, false);

            MessageData data = new MessageData();

            data.To = MessageDefinition.GAMESCENE_MANAGER;
            data.From = MessageDefinition.POPUP_MANAGER;
            data.EventType = (int)GameSceneEventType.Resume;
            SceneManager.inst.PushMessageData(data);

            return true;
        }
        else if (buttonSync != null && buttonSync.ProcessInput(pressed, hold, released, ray))
        {
            // Friend progress and scores are only fetched while logged in.
            if (PPLSDK.IsLoggedIn)
            {
                PPLSDK.FriendStore.LoadFriendProgressFromServer();
                PPLSDK.FriendStore.LoadFriendScoreFromServer();
            }
        }

        if (buttonFB != null && buttonFB.ProcessInput(pressed, hold, released, ray))
        {
            Debug.LogWarning("Debug.FacebookPost");

            // The pass-player post needs a real friend, so it uses the first entry of the friend
            // list and is skipped when the list is empty; the remaining posts run either way.
            if (PPLSDK.FriendStore.GetFriendList().Count > 0)
            {
                string feedSocialId    = PPLSDK.FriendStore.GetFriendList()[0].SocialId;
                string feedDisplayName = PPLSDK.FriendStore.GetFriendList()[0].Name;

                FacebookFeedHelper.PostPassPlayer(feedDisplayName, feedSocialId);

                Debug.LogWarning("Debug.Post Pass Friend Name: " + feedDisplayName + " ID: " + feedSocialId);
            }

            // Part_1 [ Pass Boss / Complete Level / Acquire Stick / Complete Quest / Complete Achievement / Unlock Chapter ]
            FacebookFeedHelper.PostCompleteBossLevel(10);

            FacebookFeedHelper.PostCompleteLevel(10, 10);
            FacebookFeedHelper.PostCompleteLevel(1, 10);

            FacebookFeedHelper.PostAcquireStick("Red Stick");

            FacebookFeedHelper.PostCompleteQuest("Keep It Going1", 1);
            FacebookFeedHelper.PostCompleteQuest("Keep It Going2", 2);
            FacebookFeedHelper.PostCompleteQuest("Keep It Going3", 3);
            FacebookFeedHelper.PostCompleteQuest("Keep It Going4", 4);
            FacebookFeedHelper.PostCompleteQuest("Keep It Going5", 5);
            FacebookFeedHelper.PostCompleteQuest("Keep It Going6", 6);

            FacebookFeedHelper.PostCompleteAchievement("TestAchievement1", "Small_Booby_Trap");
            FacebookFeedHelper.PostCompleteAchievement("TestAchievement2", "SmallBattery");
            FacebookFeedHelper.PostCompleteAchievement("TestAchievement3", "Spirit_Powder");


            FacebookFeedHelper.PostUnlockChapter(10001);
            FacebookFeedHelper.PostUnlockChapter(10002);
            FacebookFeedHelper.PostUnlockChapter(10003);
            FacebookFeedHelper.PostUnlockChapter(10004);

            return true;

        }
		else if (buttonCheckImage != null && buttonCheckImage.ProcessInput(pressed, hold, released, ray))
		{

			// Results go only to the error log; the popup stays open.
			checkAllImageStatus();

			return true;
		}
		else if (buttonCA1 != null && buttonCA1.ProcessInput(pressed, hold, released, ray))
		{
			// IsOn is read after the switch has processed the press, so pass2 follows the switch's
			// new state.
			SceneManager.inst.pass2.SetActive(buttonCA1.IsOn);
			return true;			
		}

        else if (buttonServerFail != null && buttonServerFail.ProcessInput(pressed, hold, released, ray))
        {
            if (PPLSDK.BackendHandler != null)
            {
                // Without a backend handler the switch still toggles on screen but changes
                // nothing.
                PPLSDK.BackendHandler.SimulateFailure = buttonServerFail.IsOn;
            }
            return true;
        }

		else if (Slide != null && Slide.ProcessInput(pressed, hold, released, ray))
		{
			// The slider only consumes the press here; its value is not read in this method.
			return true;
		}
        else if (buttonResetData != null && buttonResetData.ProcessInput(pressed, hold, released, ray))
        {
            // Reset here is a logout followed by a LevelSelect reload; this method clears no local
            // progress itself.
            LoginHelper.GetInstance().Logout();
            SceneManager.inst.LoadScene("LevelSelect", false, true);
            return true;
        }
        else if (buttonGold != null && buttonGold.ProcessInput(pressed, hold, released, ray))
        {
            PPLSDK.GoldStore.GiveGold(15);
            return true;
        }
        else if (buttonGetMessage != null && buttonGetMessage.ProcessInput(pressed, hold, released, ray))
        {
            // The message list arrives later in the callback, and each request id is only logged.
            PPLSDK.RequestCenter.GetMessage((List<Request> msgs) =>
            {
                foreach (Request r in msgs)
                {
                    Debug.Log(r.requestId);
                }
            }
            );
        }

        if (buttonMakeRequest != null && buttonMakeRequest.ProcessInput(pressed, hold, released, ray))
        {
            PPLSDK.RequestCenter.SendToFriend(Request.ItemType.Heart,null,0,null,null);
        }

        if (buttonResetDataToGate95 != null && buttonResetDataToGate95.ProcessInput(pressed, hold, released, ray))
        {
            // Locking everything first matters: without it, levels past the chosen id that were
            // already unlocked would stay open. Levels up to the given id, here 95, are then
            // reopened, and LevelSelect is reloaded to show the result.
            UserProgressHandler.GetInstance().Controller.LockAllLevel();

            UserProgressHandler.GetInstance().Controller.UnlockAllLevelToLevelId(95);
            SceneManager.inst.LoadScene("LevelSelect", false, true);
            return true;
        }
        else if (buttonResetDataToGate20 != null && buttonResetDataToGate20.ProcessInput(pressed, hold, released, ray))
        {
            UserProgressHandler.GetInstance().Controller.LockAllLevel();

            UserProgressHandler.GetInstance().Controller.UnlockAllLevelToLevelId(20);

            SceneManager.inst.LoadScene("LevelSelect", false, true);
            return true;
        }
        else if (buttonResetDataToGate35 != null && buttonResetDataToGate35.ProcessInput(pressed, hold, released, ray))
        {
            UserProgressHandler.GetInstance().Controller.LockAllLevel();

            UserProgressHandler.GetInstance().Controller.UnlockAllLevelToLevelId(35);

            SceneManager.inst.LoadScene("LevelSelect", false, true);
            return true;
        }
        else if (buttonResetDataToGate50 != null && buttonResetDataToGate50.ProcessInput(pressed, hold, released, ray))
        {
            UserProgressHandler.GetInstance().Controller.LockAllLevel();

            UserProgressHandler.GetInstance().Controller.UnlockAllLevelToLevelId(50);

            SceneManager.inst.LoadScene("LevelSelect", false, true);
            return true;
        }
        else if (buttonResetDataToGate65 != null && buttonResetDataToGate65.ProcessInput(pressed, hold, released, ray))
        {
            UserProgressHandler.GetInstance().Controller.LockAllLevel();

            UserProgressHandler.GetInstance().Controller.UnlockAllLevelToLevelId(65);

            SceneManager.inst.LoadScene("LevelSelect", false, true);
            return true;
        }
        else if (buttonResetDataToGate80 != null && buttonResetDataToGate80.ProcessInput(pressed, hold, released, ray))
        {
            UserProgressHandler.GetInstance().Controller.LockAllLevel();

            UserProgressHandler.GetInstance().Controller.UnlockAllLevelToLevelId(80);

            SceneManager.inst.LoadScene("LevelSelect", false, true);
            return true;
        }

        return false;
    }

	/// <summary>
	/// One list is shared through the four checks so every missing name is gathered before logging;
	/// each entry is logged as an error, and nothing is logged when every check passes.
	/// </summary>
	void checkAllImageStatus()
	{
		List<string>  missingImage = new List<string>();

		checkBoardAndBossImage(missingImage);

		checkChapterData(missingImage);

		checkStick(missingImage);

		checkAllQuestAndAchievementReward(missingImage);

		foreach (string url in missingImage)
		{
			Debug.LogError("Missing Image at :" + url); 
		}
	}
	
	/// <summary>
	/// For every level, checks the board image named Board plus the level id, e.g. Board12 for
	/// level 12, passing true as the second argument unlike the other checks; boss levels also
	/// check a boss image.
	/// </summary>
	void checkBoardAndBossImage(List<string> missingImage)
	{
		foreach (TALRORALevelData jlevel in LevelDataManager.levelDataPack)
		{
			// Board
			string boardImageName   = "Board"+jlevel.id;
			bool isBoardImageExist = FacebookFeedHelper.CheckIsFacebookImageFeedExist(boardImageName, true);
			if (! isBoardImageExist)
			{
				missingImage.Add("http://assets.gamestudio.example/jewelcubes/images/boards/"+boardImageName+".png"); 
			}

			// Boss
			if(jlevel.objective == TALRORALevelData.OBJECTIVE.DefeatBoss)
			{
				string bossName    = "";
				// Falls back to a fixed default boss name when no localized boss name key exists
				// for the level.
				if(Localization.CheckFieldName("Level" + jlevel.id +"BossName"))
					bossName = Localization.T("Level" + jlevel.id +"BossName");
				else
					bossName = "Green Gem King";
				
				// Only the first word of the boss name is kept: the default Green Gem King gives
				// GemKing_Green.
				string bossShortName   = bossName.Split(' ')[0];
				string bossImageName   = "GemKing_"+bossShortName;
				
				bool isDefeatBossImageExist = FacebookFeedHelper.CheckIsFacebookImageFeedExist(bossImageName, false);
				if (! isDefeatBossImageExist)
				{
					missingImage.Add("http://assets.gamestudio.example/jewelcubes/images/autofeeds/"+bossImageName+".png"); 
				}
			}

		}
	}
	
	void checkChapterData(List<string> missingImage)
	{
		foreach (ChapterData data in LevelDataManager.adventureData)
		{
			// Chapter images are keyed by gate id, e.g. gate 3 gives chapter3.
			string chapImage = "chapter"+data.GateId;
			bool isChapImageExist = FacebookFeedHelper.CheckIsFacebookImageFeedExist(chapImage, false);
			
			if (! isChapImageExist)
			{
				missingImage.Add("http://assets.gamestudio.example/jewelcubes/images/autofeeds/"+chapImage+".png"); 
			}
				
	
		}
	}
	
	void checkStick(List<string> missingImage)
	{
		foreach (Stick iStick in InventoryManager.Instance.GetStickList())
		{
			// Spaces become underscores, so a stick named Red Stick is checked as Red_Stick.
			string stickImage = iStick.Name.Replace(" ", "_"); 
			bool isStickImageExist = FacebookFeedHelper.CheckIsFacebookImageFeedExist(stickImage, false);
			
			if (! isStickImageExist)
			{
				missingImage.Add("http://assets.gamestudio.example/jewelcubes/images/autofeeds/"+stickImage+".png"); 
			}

		}
	}
	
	void checkAllQuestAndAchievementReward(List<string> missingImage)
	{
			
		foreach (Achievement data in AchievementManager.AchievementDataList.AchievementList)
		{
			// Only the reward of the achievement's currently unlocked level is checked, not every
			// level's reward.
			AchievementLevel achievementLevel = AchievementManager.GetAchievementUnlockedLevel(data);

			string rewardPath = "http://assets.gamestudio.example/jewelcubes/images/autofeeds/"+achievementLevel.RewardId+".png";
			// Several achievements can share a RewardId; skipping paths already listed keeps each
			// missing reward listed once and avoids repeating the existence check.
			if(missingImage.Exists(x => x == rewardPath)) // Check cache in missing image
				continue;
			
			if (! FacebookFeedHelper.CheckIsFacebookImageFeedExist(achievementLevel.RewardId, false))
			{
				missingImage.Add("http://assets.gamestudio.example/jewelcubes/images/autofeeds/"+achievementLevel.RewardId+".png"); 
			}

		}
		
		foreach (DailyQuest data in DailyQuestManager.DailyQuestDataList.DailyQuestList)
		{
			// FacebookFeedHelper maps tiers 1 to 6 to medal names; the loop does not read the
			// quest, so each quest repeats the same six checks and a missing medal is added once
			// per quest.
			for (int i=1; i<= 6; i++)
			{
				string medalName = FacebookFeedHelper.GetMedalNameFromTier(i);
				
				if (! FacebookFeedHelper.CheckIsFacebookImageFeedExist(medalName, false))
				{
					missingImage.Add("http://assets.gamestudio.example/jewelcubes/images/autofeeds/"+medalName+".png"); 
				}

			}
		}
	}
}
