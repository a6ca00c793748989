/*
 * Shows the level-failed popup. Init turns a "Quit" or "Boom" parameter into flags that Start
 * reads. Start tells the board to retry, fills the title, lays out objective icons by objective
 * type, hides the HUD and decides whether the quit button shows. It then sends fail events for the
 * collective system and saves them. Input goes to retry, which despawns and opens the brief popup,
 * to quit, which sends OnQuit and loads LevelSelect, or else to the friend panel.
 */
using GameScenes;
using GameScenes.Utils.Board;
using UnityEngine;
using TALLANOR;

public class SummaryFailPopup : SnapCenterPopup {

	public Button2D buttonRetry;
	public Button2D buttonQuit;
	public TextCtrl titleText;
	public TextCtrl failText;
	public Transform objectiveSprite;
	public Transform objectiveText;
	/// <summary>
	/// Read by CloneObjectiveSprite for the boss check.
	/// </summary>
	TALRORALevelData selectedLevelData;
	bool isQuit = false;
	bool isBoom = false;

	public override void Start()
	{
		base.Start();

		selectedLevelData = (TALRORALevelData)LevelDataManager.GetSelectedLevelData();

		MessageData messageData = new MessageData();
		messageData.To = (int)Message.Node.Board;
		messageData.From = (int)Message.Node.Controller;
		messageData.EventType = (int)Message.EventId.OnRetry;
		SceneManager.inst.PushMessageData (messageData);

		TALRORALevelData levelData = (TALRORALevelData)LevelDataManager.GetSelectedLevelData();
		titleText.Text = Localization.T("Level").ToUpper() + " " + levelData.id;
		failText.Text = Localization.T("FailHeaderText").ToUpper();
		string failDetail = string.Empty;

		// The board is found by object name; its reset count and completion ratio drive the events
		// and text below.
		BoardManager boardMng = GameObject.Find ("GameScreenElements").GetComponent<BoardManager> ();
		switch (levelData.objective) {
			case TALRORALevelData.OBJECTIVE.DestroyGel:
				// Mud objective: the icon group moves 15 units down and shows no count.
				objectiveSprite.parent.position += new Vector3(0f, -15f, 0f);
				objectiveSprite.GetComponent<SpriteRenderer>().sprite = SpriteManager.GetSpriteByKey ("Objective_Mud", SpriteManager.Category.Generic);
				objectiveText.gameObject.SetActive (false);
				break;
			case TALRORALevelData.OBJECTIVE.DropToBottom:
			case TALRORALevelData.OBJECTIVE.DestroyCube:
			case TALRORALevelData.OBJECTIVE.DefeatBoss:
			case TALRORALevelData.OBJECTIVE.Multiple:
				objectiveSprite.gameObject.SetActive (false);
				objectiveText.gameObject.SetActive (false);
				// One clone per target, 76 units apart and centred on 0: two targets sit at -38
				// and 38, four run from -114 to 114. Any other count shows no icons, because the
				// templates are already hidden.
				int listCount = selectedLevelData.targetNumber.Count;
				if(listCount == 1)
				{
					CloneObjectiveSprite (0f, -34f, 1.1f, "Objective_" + selectedLevelData.targetType[0].ToString(), selectedLevelData.targetNumber[0]);
				}
				else if(listCount == 2)
				{
					CloneObjectiveSprite (-38f, -34f, 1.1f, "Objective_" + selectedLevelData.targetType[0].ToString(), selectedLevelData.targetNumber[0]);
					CloneObjectiveSprite (38f, -34f, 1.1f, "Objective_" + selectedLevelData.targetType[1].ToString(), selectedLevelData.targetNumber[1]);
				}
				else if(listCount == 3)
				{
					CloneObjectiveSprite (-76f, -34f, 1.1f, "Objective_" + selectedLevelData.targetType[0].ToString(), selectedLevelData.targetNumber[0]);
					CloneObjectiveSprite (0f, -34f, 1.1f, "Objective_" + selectedLevelData.targetType[1].ToString(), selectedLevelData.targetNumber[1]);
					CloneObjectiveSprite (76f, -34f, 1.1f, "Objective_" + selectedLevelData.targetType[2].ToString(), selectedLevelData.targetNumber[2]);
				}
				else if(listCount == 4)
				{
					CloneObjectiveSprite (-114f, -34f, 1.1f, "Objective_" + selectedLevelData.targetType[0].ToString(), selectedLevelData.targetNumber[0]);
					CloneObjectiveSprite (-38f, -34f, 1.1f, "Objective_" + selectedLevelData.targetType[1].ToString(), selectedLevelData.targetNumber[1]);
					CloneObjectiveSprite (38f, -34f, 1.1f, "Objective_" + selectedLevelData.targetType[2].ToString(), selectedLevelData.targetNumber[2]);
					CloneObjectiveSprite (114f, -34f, 1.1f, "Objective_" + selectedLevelData.targetType[3].ToString(), selectedLevelData.targetNumber[3]);
				}
				break;
			// A bomb fail uses the bomb text under either constraint; otherwise the text depends
			// on moves or time.
			case TALRORALevelData.OBJECTIVE.ReachScore:
				objectiveSprite.GetComponent<SpriteRenderer>().sprite = SpriteManager.GetSpriteByKey ("Objective_Score", SpriteManager.Category.Generic);
				if(levelData.constraint == TALRORALevelData.CONSTRAINT.MoveCount){
					if(isBoom){
						failDetail = Localization.T("FailBombDetail");
					}else{
						failDetail = Localization.T("FailMoveScore");
					}
				}else{
					if(isBoom){
						failDetail = Localization.T("FailBombDetail");
					}else{
						failDetail = Localization.T("FailTimeScore");
					}
				}
				break;
		}
		// More than two board resets replaces any earlier choice with the shuffle text.
		if(boardMng.resetBoardCount > 2)
			failDetail = Localization.T("FailShuffle");

		ToShowList.Add(buttonRetry);

		if(friendPanel != null)
		{
			friendPanel.SetLevelId(levelData.id);
		}

		toShow = true;
		// Set while the popup is up; both the retry and quit paths clear it before leaving.
		SceneStateManager.IsLoading = true;

		AudioManager.inst.PlaySound(SoundEvent.FAIL.GetHashCode());
		// The level's end hides the HUD, as the win's debrief does, so that a retry's intro shows it
		// again and play resumes.
		GameSceneManager.inst.SetShowGUI(false);

		showCloseButton();

		CollectiveManager.SendEventMessage(
			CollectiveEventDefinition.EventDataType.TotalTimeFailed,
			levelData.id.ToString());

		// Counted as a near win when completion is above 0.93.
		if(boardMng.GetPercentageOfCompletion() > 0.93f)
		{
			CollectiveManager.SendEventMessage(
				CollectiveEventDefinition.EventDataType.TotalTimeFailedNearWin,
				levelData.id.ToString());
		}

		// A high score of 0 counts as never having won the level.
		if(GameSceneManager.CurrentHiScore == 0)
		{
			CollectiveManager.SendEventMessage(
				CollectiveEventDefinition.EventDataType.TotalTimeFailedBeforeFirstWin,
				levelData.id.ToString());
		}

		if(isQuit)
		{
			CollectiveManager.SendEventMessage(
				CollectiveEventDefinition.EventDataType.TotalTimeFailedQuit,
				levelData.id.ToString());
		}
		else
		{
			CollectiveManager.SendEventMessage(
				CollectiveEventDefinition.EventDataType.LevelFailedExceptQuit,
				levelData.id.ToString());
		}

		CollectiveManager.SendEventMessage(
			CollectiveEventDefinition.EventDataType.LevelFail,
			levelData.objective.ToString());

		// Only the first equipped rechargeable item is reported.
		foreach(Inventory.Item item in InventoryManager.Instance.PlayerInventory.RechargableItems())
		{
			if(item.IsEquipped)
			{
				CollectiveManager.SendEventMessage(
					CollectiveEventDefinition.EventDataType.FailedWithStickEquipped,
					item.Id);
				break;
			}
		}

		// Saved once, after every event above has been sent.
		CollectiveManager.SaveCollectiveData();

		if(DailyQuestManager.IsUserUnlockingQuestSystem())
		{
			DailyQuestManager.StopRecordCollective();
		}

		GameSceneManager.inst.DefineLevelConcludeAnalyticDetail();
	}

	/// <summary>
	/// The match is exact and case-sensitive; any other parameter leaves both flags false. Start
	/// reads them, so they count only if set before Start runs.
	/// </summary>
	public override void Init (string param)
	{
		base.Init(param);

		if(param.Equals("Quit"))
		{
			isQuit = true;
		}
		else if(param.Equals("Boom"))
		{
			isBoom = true;
		}
	}

	public override bool ProcessInput (bool pressed, bool hold, bool released, Ray ray)
	{
		// Once the popup is marked for destroy, it takes no more input.
		if (toDestroy) {
			return false;
		}

		// Input is ignored while a login is in progress; LoginSuccess then refreshes the friend panel.
		if(LoginHelper.GetInstance().IsLoggingIn())
		{
			return false;
		}

		// Retry closes this popup and opens the brief popup in "RetryInstant" mode.
		if((buttonRetry != null) && buttonRetry.ProcessInput(pressed, hold, released, ray)){
			SceneStateManager.IsLoading = false;
			PopupInSceneManager.inst.DespawnPopup(this);

			PopupInSceneManager.inst.SpawnPopup(PopupType.BriefPopup, "RetryInstant");
			AudioManager.inst.FadeOutBGM();
			return true;
		}

		// The board gets OnQuit before the scene changes to LevelSelect.
		if((buttonQuit != null) && buttonQuit.ProcessInput(pressed, hold, released, ray)){
			SceneStateManager.IsLoading = false;
			MessageData messageData = new MessageData();
			messageData.To = (int)Message.Node.Board;
			messageData.From = (int)Message.Node.Controller;
			messageData.EventType = (int)Message.EventId.OnQuit;
			SceneManager.inst.PushMessageData(messageData);
			SceneManager.inst.LoadScene("LevelSelect", true);

			AudioManager.inst.PlaySound(SoundEvent.BTN_QUIT.GetHashCode());
			return true;
		}

		if(friendPanel != null && friendPanel.ProcessInput(pressed, hold, released, ray))
			return true;

		return false;
	}

	public void LoginSuccess(string param)
	{
		// Refresh only the friend panel for the logged-in player; the rest of Start already ran.
		if(friendPanel != null)
		{
			TALRORALevelData levelData = (TALRORALevelData)LevelDataManager.GetSelectedLevelData();
			friendPanel.SetLevelId(levelData.id);
		}
	}

	public void LoginFail(string message)
	{
		PopupInSceneManager.inst.SpawnPopup("ErrorPopup", message);
	}
	/// <summary>
	/// Sets the named layer on the transform and, depth first, on every descendant.
	/// </summary>
	public void ChangeLayersRecursively(Transform trans, string name) {     
		trans.gameObject.layer = LayerMask.NameToLayer(name);     
		foreach (Transform child in trans) {         
			ChangeLayersRecursively(child, name);     
		} 
	}

	/// <summary>
	/// Clones the hidden template under the same parent, scales it by the factor and keeps the
	/// template's z. A count label goes 15 units below the icon, except for boss objectives, where
	/// the icon itself moves 15 units down and shows no count.
	/// </summary>
	void CloneObjectiveSprite(float posX, float posY, float scale, string spriteName, int count)
	{
		Transform clone = Instantiate (objectiveSprite) as Transform;
		clone.parent = objectiveSprite.parent;
		clone.localScale = objectiveSprite.localScale * scale;
		clone.localPosition = new Vector3 (posX, posY, objectiveSprite.localPosition.z);
		clone.gameObject.SetActive (true);
		if (spriteName == "Objective_TargetTile1"){
			spriteName = "Objective_Mud";
		}
		clone.GetComponentInChildren<SpriteRenderer> ().sprite = SpriteManager.GetSpriteByKey (spriteName, SpriteManager.Category.Generic);
		if (selectedLevelData.objective == TALRORALevelData.OBJECTIVE.DefeatBoss || spriteName == "Objective_TargetTile1") {
			clone.position += new Vector3 (0f, -15f, 0f);
		} else {
			Transform textClone = Instantiate (objectiveText) as Transform;
			textClone.parent = objectiveText.parent;
			textClone.localScale = objectiveText.localScale * scale;
			textClone.localPosition = new Vector3 (posX, posY -15f, objectiveText.localPosition.z);
			textClone.gameObject.SetActive (true);
			textClone.GetComponent<TextCtrl> ().Text = count.ToString();
		}
	}

	/// <summary>
	/// The quit button starts hidden and disabled. If the sequence event for the last unlocked node
	/// claims it, SequenceManager controls its display; otherwise it is enabled, initialized and
	/// shown.
	/// </summary>
	void showCloseButton()
	{
		buttonQuit.gameObject.SetActive(false);
		buttonQuit.EnableButton(false);
		
		if(SequenceManager.IsAssetShouldPlayFromSequenceEvent(buttonQuit.transform, "SummaryFailPopup", UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId(false)))
		{
			SequenceManager.SetDisplayForAsset(buttonQuit.transform, "SummaryFailPopup", UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId(false));
		}
		else
		{
			buttonQuit.EnableButton(true);
			buttonQuit.Initialize();
			buttonQuit.gameObject.SetActive(true);
		}
	}
}
