/*
 * Runs the friend panel on the level-select screen. It offers Facebook login while logged out and
 * passes input to the friend-slot mover once a valid session exists. When a sequence event is
 * pending for the last unlocked node, Start skips the base start. The panel is then either marked
 * as displayed, or left waiting until StartShowFacebookForSequence is called after the heart-bar
 * sequence. Login pauses the level-select gold-change subscription, shows an hourglass, and fills
 * the friend slots for the stored level on success.
 */
using TALLANOR;
using UnityEngine;

public class FriendPanel : Element
{
    /// <summary>
    /// False when Start deferred the base start for a sequence event; StartBase can run that start
    /// later.
    /// </summary>
    public bool IsAlreadyStart { private set; get; }

    public Transform LoginPanel;
    public TALLANOR.Button2D ButtonConnect;
    public MoveMe       MoveMe;

    /// <summary>
    /// Set by SetLevelId and used again to rebuild the friend slots after a successful login.
    /// </summary>
    private int levelId;

    /// <summary>
    /// Set in Start when the asset should already display, and cleared by
    /// StartShowFacebookForSequence.
    /// </summary>
    public bool IsWaitForHeartBarSequence;

    public override void Start()
    {
        if (SequenceManager.IsAssetShouldPlayFromSequenceEvent(transform, "FriendPanel", UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId()))
        {
            // If the asset is not yet due to display, it is marked for display now; otherwise
            // showing it waits for the heart-bar sequence.
            if (SequenceManager.IsAssetShouldDisplay(transform, "FriendPanel", UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId()) == false)
            {
                SequenceManager.SetDisplayForAsset(transform, "FriendPanel", UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId());
            }
            else
            {
                IsWaitForHeartBarSequence = true;
            }

            IsAlreadyStart = false;
            // The scale is reset in both branches, so the panel has unit scale whether or not
            // base.Start ran.
            transform.localScale = Vector3.one;

            return;
        }

        base.Start();

        IsAlreadyStart = true;
        transform.localScale = Vector3.one;
    }

    public void StartBase()
    {
        base.Start();
        transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Returns false, doing nothing, unless Start left the panel waiting. It then marks the display
    /// if the sequence event still applies, clears the wait so later calls return false, and
    /// returns true.
    /// </summary>
    public bool StartShowFacebookForSequence()
    {
        if (IsWaitForHeartBarSequence == false)
        {
            return false;
        }
        
        if (SequenceManager.IsAssetShouldPlayFromSequenceEvent(transform, "FriendPanel", UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId()))
        {
            SequenceManager.SetDisplayForAsset(transform, "FriendPanel", UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId());
        }

        IsWaitForHeartBarSequence = false;

        return true;
    }

    private void Update()
    {
    }

    public virtual bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
    {
        if (ButtonConnect != null && ButtonConnect.ProcessInput(pressed, hold, released, ray))
        {
            MoveMe.ShowHourGlass();

            LevelSelectGUI instance = LevelSelectGUI.GetInstance();
            if(instance != null)
            {
                instance.UnsubscribeGoldChangedEvent();
            }

            // Taken before login so that progress pulled in during login can be detected
            // afterwards.
            var currentLastUnlockedNodeId = UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId();
            // The gold subscription is restored, max hearts updated and uGUI popups hidden
            // whenever the level-select instance exists, whether or not login succeeded.
            LoginHelper.GetInstance().Login(success =>
            {
                if (success == true)
                {
					AdsEventCenter.GetInstance().GetTracker<AppsFlyerAdsEventTracker>().FacebookLogin();
                    CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.SyncToFacebook, string.Empty, 1, true);
                    CollectiveManager.SaveCollectiveData();
                    MoveMe.SetupFriendSlot(levelId);

                    var currentNewLastUnlockedNodeId = UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId();
                    // For example, if the last unlocked node goes from 12 to 20 because of login,
                    // IsJustPassLevel is cleared.
                    if (currentLastUnlockedNodeId != currentNewLastUnlockedNodeId)
                    {
                        UserItemHandler.GetInstance().Controller.IsJustPassLevel = false;
                    }
                }
                else
                {
                    MoveMe.HideHourGlass();
                }

                if(instance != null)
                {
                    instance.SubscribeGoldChangedEvent();
                    instance.UpdateMaxHeartNumber();

                    // after login then hide the ugui popup (if any)
                    PopupManager_uGUI.inst.HideUGUIPopups();
                }

                sendLogInToAnalytic();
            });
            return true;
        }

        // Friend-slot input is checked only with a valid session, so while logged out only the
        // connect button responds.
        if (PPLSDK.IsLoggedInWithValidSession == true && MoveMe != null && MoveMe.ProcessInput(pressed, hold, released, ray))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Stores the level for the post-login refresh and sets up the friend slots for it at once.
    /// </summary>
    public void SetLevelId(int levelId)
    {
        this.levelId = levelId;
        MoveMe.SetupFriendSlot(levelId);
    }

    /// <summary>
    /// Adds one to the lifetime login counter, saves, and reports the count stored under "CDID0082"
    /// to analytics as "AdventureScreen".
    /// </summary>
    private void sendLogInToAnalytic()
    {
        CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.LifetimeAmountOfFacebookLogin, string.Empty, 1, false);
        CollectiveManager.SaveCollectiveData();

        var totalFBlogIn = CollectiveManager.CountCollectionDataById("CDID0082");

        AnalyticsHelper.getInstance().FBLogIn("AdventureScreen", totalFBlogIn);
    }
}
