/*
 * Runs booster handling for a level. It loads the booster table, keeps the list of boosters chosen
 * for the start of a level, and drives the Enable, Selected, Disable, Execute and None states
 * shown in the GUI. Init must run before any lookup or status call, because it loads the table and
 * creates the status list. The GUI registers delegates through the Setup methods. The
 * state-changing methods mutate BoosterStatus entries in place, play sounds and then pass the
 * whole list to those delegates. Update drains cancel messages addressed to the BoosterActive
 * scene state once per frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static CYROTO;
using UnityEngine;

/// <summary>
/// 管理所有關卡內將會改變棋盤狀態的項目
/// </summary>
public class BoosterManager : MonoBehaviour
{
    public const int FART_HEART_COOLDOWN_VALUE = 900;
    /// <summary>
    /// 項目資料
    /// </summary>
    private BoosterData boosterData;

    /// <summary>
    /// Filled by AddStartBooster or rebuilt from Selected statuses by
    /// SaveCurrentStarGameBoosterStatueToList. GetStartGameBooster returns this same list object,
    /// so later changes show through to callers.
    /// </summary>
    private List<BoosterTypeDef> currentBooster; //當前關卡的可用道具(開始關卡的道具)

    public static BoosterManager inst;

    public Transform DestroyObjectBoosterEffect;
    public Transform ShuffleBoardBoosterEffect;
    public Transform RemoveColorCubeBoosterEffect;
    public Transform NoTimeLimitationBoosterEffect;

    /// <summary>
    /// Inclusive bounds that AddTemporaryGold keeps CurrentTemporaryGold within.
    /// SetupTemporaryGoldAndResetMinMaxLimit sets them to 0 and the given gold; UpdateMaxTmpGold
    /// moves only the upper bound.
    /// </summary>
    private int minTmpGold;
    private int maxTmpGold;

    private BoosterTypeDef latestUnlockInGameBoosterType;

    public BoosterTypeDef LatestInGameBoosterUnlock
    {
        get
        {
            return latestUnlockInGameBoosterType;
        }
        set { latestUnlockInGameBoosterType = value; }
    }

    private BoosterStatus currentBoosterStatus;

    /// <summary>
    /// Set by SelectInGameBooster when it enters the BoosterActive scene state.
    /// RemoveAllInGameBooster switches back to the previous scene only while this is true, so
    /// repeated removals do not switch scenes twice.
    /// </summary>
    private bool _isBoosterActive;

    /// <summary>
    /// Created in Init, emptied by updateAllBoosterStatus and refilled by CreateBoosterStatusList.
    /// The selection methods change these entries in place and hand the whole list to the GUI
    /// delegate.
    /// </summary>
    private List<BoosterStatus> boosterStatusList;

    public int CurrentTemporaryGold { get; private set; }

    public BoosterStatus CurrentActiveIngameBooster
    {
        get { return currentBoosterStatus; }
        // Setting null also resets the target position to (-1, -1), so the next selected booster
        // does not start with the previous booster's target.
        private set
        {
            currentBoosterStatus = value;
            if (value == null)
            {
                BoosterTargetBoardPosition = new Vector2(-1, -1);
            }
        }
    }

    public Vector2 BoosterTargetBoardPosition { get; private set; }

    public bool ForceCopy = true;

    private void Start()
    {
        inst = this;
        currentBooster = new List<BoosterTypeDef>();
    }

    public void Init()
    {
        boosterData = Load();
        resultOfAvaliableBooster = new List<BoosterTypeDef>();
        // With ForceCopy left at true, whatever Load read is replaced by a fresh copy of the app
        // file. If CloneFromDefault finds no app file either, boosterData becomes null, and later
        // lookups into Boosters throw.
        if (ForceCopy || boosterData == null)
        {
            boosterData = CloneFromDefault();
        }

        CurrentActiveIngameBooster = null;
        boosterStatusList = new List<BoosterStatus>(); //init booster status list
        latestUnlockInGameBoosterType = BoosterTypeDef.NoBooster;
    }

    /// <summary>
    /// 查詢項目資料
    /// </summary>
    public Booster GetBooster(BoosterTypeDef bt)
    {
        // Returns the first entry with this type, or null when the table has none.
        return boosterData.Boosters.Find(m => m.BoosterType == bt);
    }

    public int GetCostFromBoosterType(BoosterTypeDef type)
    {
        // Unlike GetBooster, a type with no entry throws a NullReferenceException here, because
        // Cost is read from the null result.
        return boosterData.Boosters.Find(m => m.BoosterType == type).Cost;
    }

    private List<BoosterTypeDef> resultOfAvaliableBooster;

    /// <summary>
    /// Finds the first in-game booster whose AvailableAfterLevel equals levelId - 1; for example,
    /// levelId 11 matches AvailableAfterLevel 10. The result, or NoBooster when nothing matches, is
    /// also stored as LatestInGameBoosterUnlock.
    /// </summary>
    public BoosterTypeDef GetInGameBoosterUnlockAtCurrentLevelId(int levelId)
    {
        //query from avaliable In-Game booster
        var temp =
            boosterData.Boosters.FirstOrDefault(
                b => b.UsageType == BoosterUsageTypeDef.InGame && b.AvailableAfterLevel == levelId - 1);
        if (temp != null)
        {
            latestUnlockInGameBoosterType = temp.BoosterType;
            return temp.BoosterType;
        }
        latestUnlockInGameBoosterType = BoosterTypeDef.NoBooster;
        return latestUnlockInGameBoosterType;
    }

    public delegate void UpdateBoosterGUI(List<BoosterStatus> boosterStatusList);

    private UpdateBoosterGUI updateBoosterGUIFunction;

    public delegate void SelectActiveInGameBoosterCallBack(BoosterStatus selectBooster);

    public delegate void DeselectInGameBoosterCallBack();

    private SelectActiveInGameBoosterCallBack selectInGameBoosterCallBack;
    private DeselectInGameBoosterCallBack deSelectInGameBoosterCallBack;

    /// <summary>
    /// Register this before any selection call; only EnableAllBooster checks this delegate for
    /// null.
    /// </summary>
    public void SetupBoosterGuiUpdater(UpdateBoosterGUI updateBooster)
    {
        updateBoosterGUIFunction = updateBooster;
    }

    /// <summary>
    /// Register these before selection calls. SetSelectedStartGameBooster and
    /// SetActiveBoosterStatus invoke them without a null check.
    /// </summary>
    public void SetupSelectedInGameBoosterCallBack(SelectActiveInGameBoosterCallBack selectCallBack,
        DeselectInGameBoosterCallBack deselectCallBack)
    {
        selectInGameBoosterCallBack = selectCallBack;
        deSelectInGameBoosterCallBack = deselectCallBack;
    }

    /// <summary>
    /// Starts a spending session: the balance and the upper bound both become currentGold, and the
    /// lower bound becomes 0. AddTemporaryGold can then spend down to 0 but cannot go above the
    /// starting amount until UpdateMaxTmpGold raises the bound.
    /// </summary>
    public void SetupTemporaryGoldAndResetMinMaxLimit(int currentGold)
    {
        CurrentTemporaryGold = currentGold;
        minTmpGold = 0;
        maxTmpGold = currentGold;
    }

    /// <summary>
    /// Changes the balance without touching the bounds, so the balance can end up outside them.
    /// After that, AddTemporaryGold accepts only amounts that land back inside.
    /// </summary>
    public void SetupTemporaryGoldOlny(int currentGold)
    {
        CurrentTemporaryGold = currentGold;
    }

    public void UpdateMaxTmpGold(int currentGold)
    {
        maxTmpGold = currentGold;
    }

    /// <summary>
    /// Applies the change only if the result stays within [minTmpGold, maxTmpGold]; otherwise the
    /// balance is unchanged and false is returned. With bounds 0 and 100 and a balance of 90,
    /// adding 10 succeeds, while adding 20 or -95 fails.
    /// </summary>
    public bool AddTemporaryGold(int amount)
    {
        var valueAfter = CurrentTemporaryGold + amount;
        if (valueAfter <= maxTmpGold && valueAfter >= minTmpGold)
        {
            CurrentTemporaryGold += amount;
            return true;
        }
        return false;
    }

    /// <summary>
    /// 查詢項目是否可以使用
    /// </summary>
    public bool CheckBoosterAvailable(BoosterTypeDef bt)
    {
        return currentBooster.Contains(bt);
    }

    public void RemoveBooster(BoosterTypeDef bt)
    {
        currentBooster.Remove(bt);
    }

    public bool IsBoosterUnlocked(BoosterTypeDef bt)
    {
        return false;
    }

    public void SetTargetForInGameBooster(Vector2 targetpositionInBoard)
    {
        BoosterTargetBoardPosition = targetpositionInBoard;
    }

    public List<BoosterTypeDef> GetStartGameBooster()
    {
        return currentBooster; //return currently setup booster
    }

    /// <summary>
    /// A booster matches when it has the StartGame or PermanantBooster bit set, is unlocked at the
    /// last unlocked node and has the given boosterType. The type is added only if it is not
    /// already in the list.
    /// </summary>
    public bool AddStartBooster(BoosterTypeDef boosterType)
    {
        // Uses the same strict level test as updateAllBoosterStatus, and the bitwise usage test
        // described at BoosterUsageTypeDef.
        var temp =
            boosterData.Boosters.Find(
                m =>
                    ((m.UsageType & (BoosterUsageTypeDef.StartGame)) > 0 ||
                     (m.UsageType & BoosterUsageTypeDef.PermanantBooster) > 0) &&
                    m.AvailableAfterLevel < UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId(true) &&
                    m.BoosterType == boosterType); //check if a booster we have can be played at start game
        if ((temp != null) && (!currentBooster.Contains(boosterType)))
        {
            currentBooster.Add(boosterType);
            return true;
        }
        return false;
    }

    /// <summary>
    /// To setup start game booster we should follow this sequence
    /// reset => add => save
    /// </summary>
    public void SaveCurrentStarGameBoosterStatueToList()
    {
        // Clearing first drops any types added earlier through AddStartBooster. The list then
        // holds exactly the statuses marked Selected, in status-list order.
        currentBooster.Clear();
        foreach (var b in boosterStatusList)
        {
            if (b.CurrentState == BoosterState.Selected)
            {
                currentBooster.Add(b.BoosterType);
            }
        }
    }

    public void ClearCurrentStarGameBoosterStatueToList()
    {
        currentBooster.Clear();
    }

    public BoosterStatus GetBoosterStatus(BoosterTypeDef type)
    {
        if (boosterStatusList.Count > 0)
            return boosterStatusList.FirstOrDefault(b => b.BoosterType == type);
        return null;
    }

    public void InitBoosterConfig()
    {
    }

    public List<BoosterTypeDef> GetAvaliableBoosterByType(int boosterUsageType)
    {
        // Clearing here empties the list returned by the previous call before the field points at
        // a new list. A caller still holding that earlier result sees it become empty.
        resultOfAvaliableBooster.Clear();
        // Side effects: this clears the status list and the active booster and recomputes every
        // UnlockBooster flag. CreateBoosterStatusList must run again before the status methods
        // find anything.
        updateAllBoosterStatus();
        // Matches UsageType by equality and does not filter on UnlockBooster, so locked boosters
        // with that usage are included.
        resultOfAvaliableBooster =
            boosterData.Boosters.Where(b => b.UsageType == boosterUsageType)
                .Select(bs => bs.BoosterType)
                .ToList();
        return resultOfAvaliableBooster;
    }

    public void ReloadAllBoosterStatus()
    {
        updateAllBoosterStatus();
    }

    /// <summary>
    /// Replaces all statuses with Enable entries in the given order. A repeated type yields two
    /// entries, and lookups by type reach only the first.
    /// </summary>
    public void CreateBoosterStatusList(List<BoosterTypeDef> types)
    {
        boosterStatusList.Clear();
        foreach (var t in types)
        {
            var status = new BoosterStatus()
            {
                BoosterType = t,
                CurrentState = BoosterState.Enable
            };
            boosterStatusList.Add(status);
        }
    }

    public void SetSelectedInGameBooster(BoosterTypeDef type)
    {
        // Clearing first matters because SetActiveBoosterStatus does not clear the active booster
        // itself. A booster toggled back to Enable therefore leaves none active, and the deselect
        // delegate fires.
        CurrentActiveIngameBooster = null;
        SetActiveBoosterStatus(type, BoosterState.Selected);
    }

    /// <summary>
    /// Toggles a status between Selected and Enable; any other state, such as Disable or Execute,
    /// becomes Enable. The select delegate receives the status in both directions, then the GUI
    /// delegate receives the full list.
    /// </summary>
    public void SetSelectedStartGameBooster(BoosterTypeDef type)
    {
        CurrentActiveIngameBooster = null;
        var s = boosterStatusList.FirstOrDefault(bb => bb.BoosterType == type);
        if (s != null)
        {
            if (s.CurrentState == BoosterState.Enable)
            {
                s.CurrentState = BoosterState.Selected;
                PlaySelectedBoosterSound(type);
            }
            else
            {
                s.CurrentState = BoosterState.Enable;
                PlayDeselectedBoosterSound(type);
            }

            selectInGameBoosterCallBack(s);
            updateBoosterGUIFunction(boosterStatusList);
        }
    }

    public void SetSelectedStartGameBoosterWithoutCallBack(BoosterTypeDef type)
    {
        CurrentActiveIngameBooster = null;
        var s = boosterStatusList.FirstOrDefault(bb => bb.BoosterType == type);
        if (s != null)
        {
            if (s.CurrentState == BoosterState.Enable)
            {
                s.CurrentState = BoosterState.Selected;
            }
            else
            {
                s.CurrentState = BoosterState.Enable;
            }

            updateBoosterGUIFunction(boosterStatusList);
        }
    }

    /// <summary>
    /// Resets every status to Enable and drops the active booster. The delegates are null-checked
    /// here, so this can run before the GUI registers them.
    /// </summary>
    public void EnableAllBooster()
    {
        CurrentActiveIngameBooster = null;
        foreach (var b in boosterStatusList)
        {
            b.CurrentState = BoosterState.Enable;
        }
        if (updateBoosterGUIFunction != null)
            updateBoosterGUIFunction(boosterStatusList);
        if (deSelectInGameBoosterCallBack != null)
            deSelectInGameBoosterCallBack();
    }

    public void SetActiveBoosterStatus(BoosterTypeDef type, BoosterState newState)
    {
        // Holds the state pushed onto the other in-game boosters; the default case leaves it at
        // Enable.
        var actionToOtherIngameBooster = BoosterState.Enable;

        BoosterStatus s = boosterStatusList.FirstOrDefault(bb => bb.BoosterType == type);
        if (s != null)
        {
            if (s.BoosterType == type)
            {
                // For example, selecting an Enable booster marks it Selected and active and
                // disables the other in-game boosters; selecting it again returns it and them to
                // Enable. Disable and Execute disable the others, and None sets them to None.
                switch (newState)
                {
                    case BoosterState.Disable:
                        actionToOtherIngameBooster = BoosterState.Disable;
                        s.CurrentState = newState;
                        break;
                    case BoosterState.Enable:
                        actionToOtherIngameBooster = BoosterState.Enable;
                        s.CurrentState = newState;
                        PlayDeselectedBoosterSound(type);
                        break;
                    case BoosterState.Selected:
                        if (s.CurrentState == BoosterState.Enable)
                        {
                            actionToOtherIngameBooster = BoosterState.Disable;
                            s.CurrentState = newState;
                            CurrentActiveIngameBooster = s;
                            PlaySelectedBoosterSound(type);

                        }
                        else
                        {
                            actionToOtherIngameBooster = BoosterState.Enable;
                            s.CurrentState = BoosterState.Enable;
                            PlayDeselectedBoosterSound(type);
                        }
                        break;
                    case BoosterState.Execute:
                        actionToOtherIngameBooster = BoosterState.Disable;
                        s.CurrentState = newState;
                        break;
                    case BoosterState.None:
                        s.CurrentState = newState;
                        actionToOtherIngameBooster = BoosterState.None;
                        break;
                    default:
                        break;
                }
            }

            // Only other statuses whose table entry has UsageType exactly InGame change, so
            // start-game statuses keep their state. A status type missing from the table makes
            // GetBooster return null, and this line throws.
            var otherInGameBooster = boosterStatusList.Where(bb => bb.BoosterType != type).ToList();
            foreach (var otherBooster in otherInGameBooster)
            {
                if (GetBooster(otherBooster.BoosterType).UsageType == BoosterUsageTypeDef.InGame)
                {
                    otherBooster.CurrentState = actionToOtherIngameBooster;
                }
            }
        }
        // Runs even when no status matched. Only the Selected case can set the active booster and
        // no case clears it, so after an Execute or Disable the select delegate fires again for
        // the earlier active booster unless the caller cleared it.
        if(CurrentActiveIngameBooster != null)
            selectInGameBoosterCallBack(CurrentActiveIngameBooster);
        else
            deSelectInGameBoosterCallBack();
        updateBoosterGUIFunction(boosterStatusList);
    }

    public List<BoosterTypeDef> GetAvailableBooster(TALRORALevelData.OBJECTIVE objective, TALRORALevelData.CONSTRAINT constraint,
        int usageType)
    {
        var result = new List<BoosterTypeDef>();
        return result;
    }

    public void AddBooster(BoosterTypeDef boosterType)
    {
        // Only types with a BoosterDict key reach GiftManager; other types, including those found
        // only in PermanentBoosterDict, are ignored.
        if (BoosterData.BoosterDict.ContainsKey(boosterType))
        {
            GiftManager.AddGift(BoosterData.BoosterDict[boosterType]);
        }
    }

    public int GetNumberBooster(BoosterTypeDef boosterType)
    {
        // Returns 0 for types with no BoosterDict key without asking GiftManager.
        if (!BoosterData.BoosterDict.ContainsKey(boosterType))
            return 0;
        return GiftManager.GetGiftCount(BoosterData.BoosterDict[boosterType]);
    }

    public void UseBooster(BoosterTypeDef boosterType, Action<bool> callback, Analytics.ScreenType screenType)
    {
        callback(true);
    }

    public bool UseInGameBooster(BoosterTypeDef bt, Action<bool> callback)
    {
        return true;
    }

    /// <summary>
    /// Both branches store the table entry for bt and switch the scene to BoosterActive. When a
    /// booster was already pending, the GUI first unselects all boosters. The method returns true
    /// in either case.
    /// </summary>
    public bool SelectInGameBooster(BoosterTypeDef bt)
    {
        if (tempBooster == null)
        {
            tempBooster = GetBooster(bt);

            //Enable Booster
            _isBoosterActive = true;
            SceneStateManager.SetCurrentSceneState(SceneStateManager.SceneStateType.BoosterActive);
            
            return true;
        }
        else
        {
            //unselect all booster but activate current one
            GUIManager.inst.UnSelectAllBooster();
            tempBooster = GetBooster(bt);

            //Enable Booster
            _isBoosterActive = true;
            SceneStateManager.SetCurrentSceneState(SceneStateManager.SceneStateType.BoosterActive);
            
            return true;
        }
    }

    private Action<bool> tempCallback;
    private Booster tempBooster;

    public void RemoveAllInGameBooster()
    {
        tempBooster = null;
        tempCallback = null;

        if(_isBoosterActive)
            SceneStateManager.SwitchToPreviousScene();

        _isBoosterActive = false;
    }

    public bool IsAnyActiveInGameBooster()
    {
        // Tracks tempBooster, not _isBoosterActive, so it turns false after GetGoldCallback even
        // while the BoosterActive scene is still set.
        return tempBooster != null;
    }

    public void GetGoldCallback(string param)
    {
        // Acts only on the "InGameBooster" parameter and needs tempBooster set. Cost is deducted
        // only when the gold covers it: gold 10 with cost 9 leaves 1, while gold 8 stays 8 and
        // false is reported. The pending booster is cleared either way, but the scene state is
        // left for RemoveAllInGameBooster.
        if (param == "InGameBooster")
        {
            var allow = false;
            if (UserItemHandler.GetInstance().Controller.Gold >= tempBooster.Cost)
            {
                UserItemHandler.GetInstance().Controller.Gold -= tempBooster.Cost;
                allow = true;
            }

            if (tempCallback != null)
                tempCallback(allow);

            tempCallback = null;
            tempBooster = null;
        }
    }

    public List<BoosterTypeDef> GetAvaliableBoosterTypeFromLevelType(TALRORALevelData.OBJECTIVE levelObjective)
    {
        var result = new List<BoosterTypeDef>();
        switch (levelObjective)
        {
            case TALRORALevelData.OBJECTIVE.DefeatBoss:
                result.Add(BoosterTypeDef.ShuffleBoard);
                result.Add(BoosterTypeDef.DestroyObject);
                result.Add(BoosterTypeDef.RemoveColorCube);
                result.Add(BoosterTypeDef.Swap_Cube);
                break;
            default:
                result.Add(BoosterTypeDef.ShuffleBoard);
                result.Add(BoosterTypeDef.DestroyObject);
                result.Add(BoosterTypeDef.RemoveColorCube);
                result.Add(BoosterTypeDef.Swap_Cube);
                break;
        }
        return result;
    }

    public void PlaySelectedBoosterSound(BoosterTypeDef type)
    {
        // Types not listed here play no sound; the deselect method below covers the same eight
        // types.
        switch (type)
        {
            case BoosterTypeDef.DestroyObject:
                AudioManager.inst.PlaySound((int)BOOSTER_SOUNDS.GameBoosterSelectDestroyObject);
                break;
            case BoosterTypeDef.NoTimeLimitation:
                AudioManager.inst.PlaySound((int)BOOSTER_SOUNDS.GameBoosterSelectNoTimeLimitation);
                break;
            case BoosterTypeDef.RemoveColorCube:
                AudioManager.inst.PlaySound((int)BOOSTER_SOUNDS.GameBoosterSelectRemoveColorCube);
                break;
            case BoosterTypeDef.ShuffleBoard:
                AudioManager.inst.PlaySound((int)BOOSTER_SOUNDS.GameBoosterSelectShuffleBoard);
                break;
            case BoosterTypeDef.StunBoss:
                AudioManager.inst.PlaySound((int)BOOSTER_SOUNDS.GameBoosterSelectStunBoss);
                break;
            case BoosterTypeDef.Random_Surround_Tilebombs:
                AudioManager.inst.PlaySound((int)BOOSTER_SOUNDS.BriefBoosterSelectRandomSurroundTilebombs);
                break;
            case BoosterTypeDef.Random_Color_Tilebombs:
                AudioManager.inst.PlaySound((int)BOOSTER_SOUNDS.BriefBoosterSelectRandomColorTilebombs);
                break;
            case BoosterTypeDef.Random_Line_Tilebombs:
                AudioManager.inst.PlaySound((int)BOOSTER_SOUNDS.BriefBoosterSelectRandomLineTilebombs);
                break;
        }
    }

    public void PlayDeselectedBoosterSound(BoosterTypeDef type)
    {
        switch (type)
        {
            case BoosterTypeDef.DestroyObject:
                AudioManager.inst.PlaySound((int)BOOSTER_SOUNDS.GameBoosterDeselectDestroyObject);
                break;
            case BoosterTypeDef.NoTimeLimitation:
                AudioManager.inst.PlaySound((int)BOOSTER_SOUNDS.GameBoosterDeselectNoTimeLimitation);
                break;
            case BoosterTypeDef.RemoveColorCube:
                AudioManager.inst.PlaySound((int)BOOSTER_SOUNDS.GameBoosterDeselectRemoveColorCube);
                break;
            case BoosterTypeDef.ShuffleBoard:
                AudioManager.inst.PlaySound((int)BOOSTER_SOUNDS.GameBoosterDeselectShuffleBoard);
                break;
            case BoosterTypeDef.StunBoss:
                AudioManager.inst.PlaySound((int)BOOSTER_SOUNDS.GameBoosterDeselectStunBoss);
                break;
            case BoosterTypeDef.Random_Surround_Tilebombs:
                AudioManager.inst.PlaySound((int)BOOSTER_SOUNDS.BriefBoosterDeselectRandomSurroundTilebombs);
                break;
            case BoosterTypeDef.Random_Color_Tilebombs:
                AudioManager.inst.PlaySound((int)BOOSTER_SOUNDS.BriefBoosterDeselectRandomColorTilebombs);
                break;
            case BoosterTypeDef.Random_Line_Tilebombs:
                AudioManager.inst.PlaySound((int)BOOSTER_SOUNDS.BriefBoosterDeselectRandomLineTilebombs);
                break;
        }
    }

    private BoosterData CloneFromDefault()
    {
        // Reads the bundled app copy. On success the raw text is also written to the user file so
        // Load finds it next time; empty text gives null.
        string xml = FileManager.LoadAppFile("BoosterData.xml");

        if (xml != string.Empty)
        {
            BoosterData bt = bp.Utils.Common.XML.DeserializeObject<BoosterData>(xml);

            FileManager.SaveUserFile("BoosterData.xml", xml);

            return bt;
        }
        return null;
    }



    private BoosterData DebugGenerate()
    {
        BoosterData bt = new BoosterData();

        bt.Boosters = new List<Booster>();

        bt.Boosters.Add(new Booster());

        if (bt != null)
        {
            string xml = bp.Utils.Common.XML.SerializeObject(bt);

            FileManager.SaveUserFile("BoosterData.xml", xml);

            return bt;
        }
        return null;
    }

    private BoosterData Load()
    {
        string xml = FileManager.LoadUserFile("BoosterData.xml");

        if (xml != string.Empty)
        {
            BoosterData bt = bp.Utils.Common.XML.DeserializeObject<BoosterData>(xml);

            return bt;
        }
        return null;
    }

    private void updateAllBoosterStatus()
    {
        // The unlock test is strict: with last unlocked node 11, AvailableAfterLevel 10 unlocks
        // and 11 stays locked.
        var latestLevelId = UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId(true);
        CurrentActiveIngameBooster = null;
        boosterStatusList.Clear();
        foreach (var b in boosterData.Boosters)
        {
            if (b.AvailableAfterLevel < latestLevelId)
                b.UnlockBooster = true;
            else
                b.UnlockBooster = false;
        }
    }

    public Booster GetBoosterAvailableAfterLevel(int levelId)
    {
        return boosterData.Boosters.Find(b =>  b.AvailableAfterLevel == levelId);
    }

    #region SceneState

    void CheckSceneStateMessage()
    {
        // Called every frame from Update; collects messages addressed to the BoosterActive scene
        // state.
        List<MessageData> MSGLIST = SceneStateManager.GetMessageDataListFromDestination((int)SceneStateManager.SceneStateType.BoosterActive);

        if (MSGLIST != null && MSGLIST.Count > 0)
        {
            Utils.LogWarning("BoosterManager.CheckSceneStateMessage() MSG.Count: " + MSGLIST.Count);

            foreach (MessageData msg in MSGLIST)
            {
                // A Cancel unselects all boosters only while GUIManager reports the aim as ready;
                // other event types are dropped.
                if (msg.EventType == (int)SceneStateManager.SceneEvent.Cancel && GUIManager.inst.IsBoosterAimReady)
                {
                    Utils.LogWarning("BoosterManager.CheckSceneStateMessage() msg.EventType: SceneEvent.Cancel");
                    GUIManager.inst.UnSelectAllBooster();
                }
            }

            // Clearing after the loop means each batch is handled once, including messages that
            // caused no action.
            SceneStateManager.ClearMessageDataFromDestination((int)SceneStateManager.SceneStateType.BoosterActive);
        }
    }

    public void Update()
    {
        CheckSceneStateMessage();
    }

    #endregion

}
