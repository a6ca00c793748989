/*
 * Lists the player's incoming social requests as checkable bars and lets the player accept the
 * selected ones. Start requests the messages asynchronously with setupMessage as the callback,
 * which builds one bar per request, sizes the slider and logs a view. Pressing Okay accepts the
 * checked send requests first, grants their items, then accepts the checked ask requests.
 * acceptRequestCallback then either closes the popup, when the last gate can now be passed, or
 * destroys the bars and reruns Start to reload the list. The Select-all checkbox, the enabled
 * state of Okay and the no-message text are kept in step by updateOkayAndCheckAllButtonStatus.
 */
using UnityEngine;
using TALLANOR;
using System.Collections.Generic;
using PathologicalGames;
using System.Linq;

public class MessageCenterPopup : SnapCenterPopup
{
    public Button2DCheckbox SelectAll;
    public Button2D Okay;
    public Button2D buttonClose;
    public Slider Slider;
    public TextCtrl UserNameText;
    public Element HourGlass;

    public Transform UserPicHolder;
    public Transform MessageBarPerfab;
    public Transform mainGrp;
    public Transform contentGrp;
    public Transform NoMessageText;

    Animator popupAnim;
    Animator hourGlassAnimator;
    List<Button2DMessageBar> messageList = new List<Button2DMessageBar>();
    bool isSliderInit = false;
    /// <summary>
    /// Holds the id of the last unlocked node if it is a gate level, else -1. A positive value
    /// makes an accept check whether the gate has opened.
    /// </summary>
    int lastGateId = -1;

    public override void Start()
    {
        base.Start();

        UserNameText.Text = PPLSDK.SocialName + " !";
        PPLSDK.SocialHelper.LoadProfilePicture(PPLSDK.SocialUserId, UserPicHolder);
        // setupMessage runs when the request list arrives; the bars are built there, not here.
        PPLSDK.RequestCenter.GetMessage(setupMessage);

        var lastUnlockedNodeId = UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId();
        if (UserProgress.IsGateLevel(lastUnlockedNodeId))
        {
            lastGateId = lastUnlockedNodeId;
        }

        // The no-message text is centred vertically and stays hidden until the button-status
        // update finds no bars.
        NoMessageText.localPosition = new Vector3(this.NoMessageText.transform.localPosition.x, 0, this.NoMessageText.localPosition.z);
        this.NoMessageText.gameObject.SetActive(false);

        var paper = this.transform.FindChild("Anim/Paper/PaperGrp/Paper_Top");

        this.popupAnim = this.transform.FindChild("Anim").gameObject.GetComponent<Animator>();

        paper.position = new Vector3(paper.position.x, paper.position.y, paper.position.z);

        toShow = true;
    }

    public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
    {
        //Main
        if (this.buttonClose != null && this.buttonClose.ProcessInput(pressed, hold, released, ray))
        {
            closePopup();
            return true;
        }

        // Slider
        if (this.Slider.ProcessInput(pressed, hold, released, ray))
        {

        }

        // messagelist control buttons
        if (this.SelectAll != null && this.SelectAll.ProcessInput(pressed, hold, released, ray, true))
        {
            // Every bar copies the checkbox's new state, so one press checks or unchecks them all.
            this.messageList.ForEach(m => m.IsChecked = this.SelectAll.IsChecked);
            this.updateOkayAndCheckAllButtonStatus();
            return true;
        }
        else if (this.Okay != null && this.Okay.ProcessInput(pressed, hold, released, ray))
        {
            // Checked bars are split by action type: Send requests carry items to the player, and
            // Ask requests are answered to the sender.
            var selectedSendRequests = this.messageList
                .Where(m => m.IsChecked && m.Request.actionType == Request.RequestActionType.Send)
                .Select(n => n.Request).ToList();
            var selectedAskRequests = this.messageList
                .Where(m => m.IsChecked && m.Request.actionType == Request.RequestActionType.Ask)
                .Select(n => n.Request).ToList();

            if (selectedSendRequests != null && selectedSendRequests.Count > 0)
            {
                // Ask requests are accepted only after the send batch succeeds. If it fails, or
                // there are no asks, the list is refreshed directly with a false result.
                PPLSDK.RequestCenter.AcceptSendRequest(selectedSendRequests, (result) =>
                {
                    // callback of send request
                    if (result)
                    {
                        int amountOfSplitGifts = selectedSendRequests.Count(x => x.itemType == Request.ItemType.Heart);
                        if (amountOfSplitGifts > 0)
                        {
                            for (; amountOfSplitGifts > 0; amountOfSplitGifts--)
                            {
                            }
                        }

                        giveItemsToUser(selectedSendRequests);
                    }

                    // callback of ask request
                    if (result && selectedAskRequests != null && selectedAskRequests.Count > 0)
                    {
                        PPLSDK.RequestCenter.AcceptAskRequest(selectedAskRequests, this.acceptRequestCallback);
                    }
                    else
                    {
                        this.acceptRequestCallback(false);
                    }
                });

                // Called right after the request is issued, not from its callback, so the checked
                // counts are those at the moment of the press.
                sendAcceptMessageToAnalytic();
            }
            else
            {
                // With no send requests only the asks are accepted; if nothing is checked, nothing
                // happens.
                if (selectedAskRequests != null && selectedAskRequests.Count > 0)
                {
                    PPLSDK.RequestCenter.AcceptAskRequest(selectedAskRequests, this.acceptRequestCallback);
                }
            }
        }

        // The Okay branch does not return, so the bars below still see the same input.
        foreach (var message in this.messageList)
        {
            if (message.ProcessInput(pressed, hold, released, ray, this.Slider.IsValidClick))
            {
                // After a bar toggles, Select-all ends up checked only if every bar is checked.
                bool isAllSelected = this.messageList.All(m => m.IsChecked);

                if (this.SelectAll.IsChecked != isAllSelected)
                {
                    this.SelectAll.IsChecked = isAllSelected;
                }

                this.updateOkayAndCheckAllButtonStatus();
                return true;
            }
        }

        return false;
    }

    private void setupMessage(List<Request> requestList)
    {
        // No bars are built if the slider or its transform is missing when the reply arrives.
        if (Slider == null || Slider.transform == null)
        {
            return;
        }

        foreach (var request in requestList)
        {
            // Bars are parented to the slider at unit scale. With n bars already listed, the next
            // sits at y = -67.5 - 135n, e.g. -67.5, -202.5, -337.5.
            Transform bar = (Transform)Instantiate(MessageBarPerfab, Vector3.zero, Quaternion.identity);
            bar.parent = Slider.transform;
            bar.localScale = Vector3.one;
            // Bars stack down from the top of the slider's area, one every 135 units.
            bar.localPosition = new Vector3(250f, -67.5f - messageList.Count * 135, 0f);
            Button2DMessageBar messageBar = bar.GetComponent<Button2DMessageBar>();
            messageBar.SetupMessage(request);
            messageList.Add(messageBar);
        }

        int totalVerticalDistance = messageList.Count * 135;
        // 405 is the height of three bars, so scrolling starts from the fourth bar, with content
        // 500 wide, the list's full height, and centred at half its depth.
        if (totalVerticalDistance > 405)
        {
            Slider.Init(-140, 540 - (Screen.height / this.contentGrp.transform.lossyScale.x), new Vector2(500f, totalVerticalDistance), new Vector2(250f, -totalVerticalDistance / 2));
        }
        else
        {
            // Disable slider if total vertical distance <= 405
            Slider.enabled = false;
            Slider.transform.localPosition = new Vector3(0f, -155f, 0f);
        }

        if (this.callback != null)
        {
            // for audio bug fix
            this.callback("0");
        }

        this.updateOkayAndCheckAllButtonStatus();

        CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.LifetimeTotalMessageBoxView, string.Empty, 1, false, true);
        CollectiveManager.SaveCollectiveData();
        
        // Unique messages means distinct senders: five requests from two friends count as 2.
        var amountOfUniqMsg = this.getAmountOfUniqMsg(requestList);
        this.sendViewMsgToAnalytic(messageList.Count, amountOfUniqMsg);
    }

    /// <summary>
    /// The result argument is not used. If lastGateId is positive and that gate can now be passed,
    /// the popup closes; otherwise the list is rebuilt.
    /// </summary>
    private void acceptRequestCallback(bool result)
    {
        if (lastGateId > 0)
        {
            var isUnlocked = UserProgressHandler.GetInstance().Controller.CanPassGate(lastGateId);
            if (isUnlocked)
            {
                this.closePopup();
                return;
            }
        }

        // There is no increment: each pass destroys child 0 immediately, which lowers childCount,
        // so the loop runs until the slider has no children.
        for (int i = 0; i < this.Slider.transform.childCount; )
        {
            Object.DestroyImmediate(this.Slider.transform.GetChild(0).gameObject);
        }

        this.messageList.Clear();

        // Rerunning Start calls GetMessage again, and the bars are rebuilt through setupMessage.
        this.Start();
    }

    #region Analytics functions

    private void updateOkayAndCheckAllButtonStatus()
    {
        // Null and empty both count as having no messages.
        bool haveNoData = (this.messageList == null || this.messageList.Count == 0);

        if (haveNoData)
        {
            this.NoMessageText.gameObject.SetActive(true);
            this.Okay.EnableButton(false);
            this.SelectAll.IsChecked = false;
            this.SelectAll.EnableButton(false);
        }
        else
        {
            this.NoMessageText.gameObject.SetActive(false);
            // Okay is enabled only while at least one bar is checked.
            this.Okay.EnableButton(this.messageList.Any(m => m.IsChecked));
            this.SelectAll.EnableButton(true);
        }
    }

    private void giveItemsToUser(List<Request> sendRequestList)
    {
        var userItemHandler = UserItemHandler.GetInstance().Controller;
        var userProgHandler = UserProgressHandler.GetInstance().Controller;

        // Step 1: collecting all receive items from sending request 

        // Count heart item
        var heartAmount = sendRequestList.Count(m => m.actionType == Request.RequestActionType.Send && m.itemType == Request.ItemType.Heart);
        // Each send request of type Heart adds one heart; for example, three such requests add 3.
        if (heartAmount > 0)
        {
            userItemHandler.AddHeart((uint)heartAmount);
        }

        // Add map piece 
        var mapPieceReqList = sendRequestList.Where(m => m.actionType == Request.RequestActionType.Send && m.itemType == Request.ItemType.MapPiece);
        // One friend map piece is added per request, keyed by the request's level and sender.
        foreach (var mapPiece in mapPieceReqList)
        {
            userProgHandler.AddFriendMapPiece(mapPiece.levelId, mapPiece.fromSocialId);
        }

        // Step 2: Convert receive items to gift in shop / other
        var addGift = false;

        // Add five more move
        var fiveMoreMoveGiftList = sendRequestList.Where(m => m.itemType == Request.ItemType.MoreMove);
        // Each MoreMove request becomes one five_more_move gift for its level; this filter does
        // not check the action type.
        foreach (var fiveMoreMove in fiveMoreMoveGiftList)
        {
            PPLSDK.GiftManager.AddGift("five_more_move", fiveMoreMove.levelId, 1);
            addGift = true;
        }

        // Level select is told only when at least one gift was added.
        if (addGift == true)
        {
            MessageData m = new MessageData()
            {
                To = MessageDefinition.LEVELSELECT_MANAGER,
                From = MessageDefinition.POPUP_MANAGER,
                EventType = (int)MessageEvent.INFORM_GIFT_RECEIVED
            };
            SceneManager.inst.PushMessageData(m);
        }
    }

    private void closePopup()
    {
        // Level select is notified before the popup is despawned.
        MessageData messageData = new MessageData()
        {
            To = MessageDefinition.LEVELSELECT_MANAGER,
            From = MessageDefinition.POPUP_MANAGER,
            EventType = (int)MessageEvent.CLOSE_MESSAGE_CENTER
        };
        SceneManager.inst.PushMessageData(messageData);

        PopupInSceneManager.inst.DespawnPopup(this);
    }

    private void sendViewMsgToAnalytic(int amountMsg, int amountUniq)
    {
        var uniqDay = CollectiveManager.CountCollectionDataById("CDID0080");
        AnalyticsHelper.getInstance().ViewMessage(amountMsg, amountUniq, uniqDay);
    }

    private int getAmountOfUniqMsg(List<Request> requestList)
    {
        var countUniqFriendOnly =  requestList.GroupBy(r => r.fromSocialId).Count();
        return countUniqFriendOnly;
    }

    private void sendAcceptMessageToAnalytic()
    {
        int amountTotal = this.messageList.Count;
        // Compared with the total to choose between the all and some events: 4 checked out of 4 is
        // all, 2 out of 4 is some.
        int amountCheck = this.messageList.Where(m => m.IsChecked).Count();

        CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.LifetimeAmountOfMessagesAccepted, string.Empty, amountCheck, false, true);

        CollectiveManager.SaveCollectiveData();

        int uniqDay = CollectiveManager.CountCollectionDataById("CDID0081");

        if (amountTotal == amountCheck)
        {
            AnalyticsHelper.getInstance().AcceptMessageAll(amountTotal, uniqDay);
        }
        else
        {
            AnalyticsHelper.getInstance().AcceptMessageSome(amountCheck, amountTotal, uniqDay);
        }
    }

    #endregion
}
