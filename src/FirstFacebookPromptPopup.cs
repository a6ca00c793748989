/*
 * Shows a prompt to connect to Facebook, in one of two modes picked by the Init parameter: the
 * level-select flow, or the message-center flow. In level-select mode, closing or finishing login
 * leads into the brief popup for LevelId. In message-center mode, closing just removes the popup,
 * and a successful login reopens the message center. While login runs, the content group is
 * swapped for a loader icon, and the level-select screen's gold-change subscription is paused. On
 * failure the content comes back and the connect button is reset so it can be pressed again.
 */
using System;
using TALLANOR;
using UnityEngine;

public class FirstFacebookPromptPopup : SnapCenterPopup
{
    public TALLANOR.Button2D ButtonClose;
    public TALLANOR.Button2D ButtonConnect;
    public TALLANOR.Button2D ButtonLater;
    public TextCtrl TitleText;
    public TextCtrl BodyText;

    /// <summary>
    /// Found under the "Anim" child in Start; Start must have run before ProcessInput can toggle
    /// these.
    /// </summary>
    private Transform contentGrp;
    private Transform loaderIcon;
    /// <summary>
    /// Set only by Init when the parameter is "MessageCenter", and it decides where each close and
    /// each successful login leads.
    /// </summary>
    private bool isMessageCenter;

    /// <summary>
    /// Read only in level-select mode, where it picks the level to select before the brief popup
    /// opens.
    /// </summary>
    public int LevelId { get; set; }
    /// <summary>
    /// Hidden by closeCurrentPopupAndOpenBrieftScene, so it must be assigned before any close or
    /// login in level-select mode.
    /// </summary>
    public LevelSelectGUI LevelGuiRegerence { get; set; }

    public override void Init (string param)
    {
        base.Init (param);

        // Any parameter other than "MessageCenter" keeps the default texts and the Later button.
        if(param == "MessageCenter")
        {
            isMessageCenter = true;
            TitleText.Text = Localization.T ("FirstFacebookTitle2");
            BodyText.Text = Localization.T ("FirstFacebookBody2");

            ButtonLater.gameObject.SetActive(false);
            // The Later button is dropped from ToShowList as well as deactivated, so the show
            // sequence does not bring it back.
            ToShowList.Remove(ButtonLater);
        }

        toShow = true;
    }

    public override void Start()
    {
        base.Start();

        contentGrp = transform.FindChild("Anim/Content");
        loaderIcon = transform.FindChild("Anim/Loader_icon");
        loaderIcon.gameObject.SetActive(false);
    }

    public override bool ProcessInput (bool pressed, bool hold, bool released, Ray ray)
    {

        // Close and Later share one path; the || stops ButtonLater from seeing the input once
        // ButtonClose has claimed it.
        if ((ButtonClose != null && ButtonClose.ProcessInput(pressed, hold, released, ray)) ||
            (ButtonLater != null && ButtonLater.ProcessInput (pressed, hold, released, ray)))
        {
            if(isMessageCenter)
            {
                PopupInSceneManager.inst.DespawnPopup(this, false, false);
            }
            else
            {
                closeCurrentPopupAndOpenBrieftScene();
            }
            return true;
        }

        if (ButtonConnect != null && ButtonConnect.ProcessInput(pressed, hold, released, ray))
        {
            // A player with a valid session is offered the logout popup instead of a second login.
            if(PPLSDK.IsLoggedInWithValidSession)
            {
                PopupInSceneManager.inst.SpawnPopup (PopupType.LogoutPopup, String.Empty);
            }
            else
            {
                contentGrp.gameObject.SetActive(false);
                loaderIcon.gameObject.SetActive(true);

                LevelSelectGUI instance = LevelSelectGUI.GetInstance();

                if(instance != null)
                {
                    // The gold-change handler on the level-select screen is detached for the
                    // length of the login and reattached in the callback, whatever the result.
                    instance.UnsubscribeGoldChangedEvent();
                }

                // The callback runs later; `instance` is captured here, so the same level-select
                // object is resubscribed even if a new one exists by then.
                LoginHelper.GetInstance().Login(success => {

                    if(instance != null)
                    {
                        instance.SubscribeGoldChangedEvent();
                    }

                    if(success == true)
                    {
                        CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.SyncToFacebook, string.Empty, 1, true);

                        if(isMessageCenter == true)
                        {
                            closeAndOpenMessageCenter();
                        }
                        else
                        {
                            closeCurrentPopupAndOpenBrieftScene();
                        }
                        // This fetches the level-select instance again without a null check,
                        // unlike the captured `instance` above.
                        LevelSelectGUI.GetInstance().UpdateMaxHeartNumber();

                        sendLogInToAnalytic();
                    }
                    else
                    {
                        contentGrp.gameObject.SetActive(true);
                        loaderIcon.gameObject.SetActive(false);
                        // Resets the connect button after a failed login, once the content group
                        // is visible again, so the prompt can be used again.
                        ButtonConnect.Initialize();
                    }
                });
            }
            return true;
        }
        return false;
    }

    private void closeCurrentPopup()
    {
        PopupInSceneManager.inst.DespawnPopup(this, false, false);
    }

    /// <summary>
    /// The order matters: the popup despawns first, then the level is selected so the brief popup
    /// opens on LevelId, and only then is the level-select GUI hidden.
    /// </summary>
    private void closeCurrentPopupAndOpenBrieftScene()
    {
        closeCurrentPopup();

        LevelDataManager.SelectLevelById(LevelId);
        PopupInSceneManager.inst.SpawnPopup (PopupType.BriefPopup, String.Empty);

        LevelGuiRegerence.SetShowGUI(false);
    }

    private void closeAndOpenMessageCenter()
    {
        PopupInSceneManager.inst.DespawnPopup(this, false, false);

        PopupInSceneManager.inst.SpawnPopup (PopupType.MessageCenterPopup, String.Empty);
    }

    /// <summary>
    /// Adds one to the lifetime login counter, saves the collective data, and passes the count
    /// stored under "CDID0082" to analytics with the screen name "AdventureScreen".
    /// </summary>
    private void sendLogInToAnalytic()
    {
        CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.LifetimeAmountOfFacebookLogin, string.Empty, 1, false);
        CollectiveManager.SaveCollectiveData();

        var totalFBlogIn = CollectiveManager.CountCollectionDataById("CDID0082");

        AnalyticsHelper.getInstance().FBLogIn("AdventureScreen", totalFBlogIn);
    }
}
