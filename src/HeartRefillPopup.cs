/*
 * Offers the player a full heart refill for gold, in either out-of-hearts or fill-up mode. The
 * mode sets the title and face sprite, and on a successful refill it decides whether the brief
 * popup opens. Each frame it recomputes the refill cost for the empty slots and shows the
 * countdown to the next heart, or "FULL" with the refill button disabled. Escape closes the popup
 * only while it is active. It subscribes to gold changes in Start and unsubscribes in OnDestroy.
 */
using System;
using TALLANOR;
using UnityEngine;

public class HeartRefillPopup : SnapCenterPopup
{
    public enum HeartRefillPopupMode
    {
        OutOfHeartsMode,
        FillUpHeartsMode
    }

    public Sprite  SadFace;
    public Sprite HappyFace;
    public Transform Cube;

    public TextCtrl Title;
    public TextCtrl RefillCost;
    public TextCtrl TimerText;
    public TextCtrl RefillHeartText;
    public Transform MaskObj;
    public TextCtrl plusOne;

    public TALLANOR.Button2D ButtonAskFriends;
    public TALLANOR.Button2D ButtonRefill;
    public TALLANOR.Button2D buttonClose;

    /// <summary>
    /// Recomputed each frame, clamped at 0 and shown in RefillCost.
    /// </summary>
    private int costForRefill;
    /// <summary>
    /// setMode can be called before Start; Start applies the stored mode again once the popup
    /// starts.
    /// </summary>
    private HeartRefillPopupMode popupMode;
    private UserItemController userItemController;
    private bool isActive = false;

    public delegate void UpdateBriefPopupCallBack();
    /// <summary>
    /// An optional callback, run after a successful refill so the brief popup can refresh itself.
    /// </summary>
    private UpdateBriefPopupCallBack briefPopupCallBack;

    public override void Start()
    {
        base.Start();

        toShow = true;
        setMode (popupMode);
        

        userItemController = UserItemHandler.GetInstance().Controller;

        // This subscription is removed in OnDestroy; Start and OnDestroy must stay paired.
        PPLSDK.GoldStore.OnGoldChanged += updateGold;

        // Asking friends is possible only with a valid session.
        ButtonAskFriends.EnableButton(PPLSDK.IsLoggedInWithValidSession);

		updateGold ();
    }

    void OnDestroy()
    {
        PPLSDK.GoldStore.OnGoldChanged -= updateGold;
    }
    
    void updateGold(Soomla.Store.PurchasableVirtualItem item, string message)
    {
        updateGold();
    }

    void updateGold(int gold)
    {
        updateGold();
    }

    void updateGold()
    {
    }

    public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
    {
        if (buttonClose != null && buttonClose.ProcessInput(pressed, hold, released, ray))
        {
            closePopup();
            return true;
        }
        
        if (ButtonAskFriends != null && ButtonAskFriends.ProcessInput(pressed, hold, released, ray))
        {
            // The result of the request is ignored, and the popup stays open.
            PPLSDK.RequestCenter.AskFromFriend(Request.ItemType.Heart, _ => { });

            return true;
        }
        
        if (ButtonRefill != null && ButtonRefill.ProcessInput(pressed, hold, released, ray))
        {
            // The number of empty slots is bought in one purchase; for example, 5 slots with 2
            // hearts buys 3.
            int heartEmpty = PPLSDKConfig.inst.HeartSlot - userItemController.Hearts;

            GoldBuyHelper.BuyHeart (heartEmpty, purchaseSuccessful => {

                if(purchaseSuccessful == true)
                {
                    // After a successful purchase the hearts are added, the popup closes and the
                    // callback runs. In out-of-hearts mode the brief popup then opens again.
                    userItemController.AddHeart ((uint)heartEmpty);
                    PopupInSceneManager.inst.DespawnPopup (this, false, false);
                    if (briefPopupCallBack != null)
                    {
                        briefPopupCallBack.Invoke ();
                    }
                    if (popupMode == HeartRefillPopupMode.OutOfHeartsMode)
                    {
                        PopupInSceneManager.inst.SpawnPopup (PopupType.BriefPopup, String.Empty);
                    }
                }
            },Analytics.ScreenType.HeartRefillScreen);

            return true;
        }
        
        return false;
    }

    public void SetupBriefPopupCallBack(UpdateBriefPopupCallBack callBack)
    {
        briefPopupCallBack = callBack;
    }
    
    public override void Update()
    {
        base.Update();

        updateRefillCost();

        var nextHeartTime = userItemController.GetTimeToNextHeartFulfilment();
        // A countdown appears only when time remains, hearts are not full and the span is not
        // negative; anything else shows "FULL" and disables refilling.
        if (nextHeartTime != TimeSpan.Zero && userItemController.IsHeartFull() == false && nextHeartTime.TotalSeconds >= 0)
        {
            // Only the minutes and seconds parts are shown, with the seconds rounded up by one;
            // for example, 2 min 14.3 s shows "in 02:15".
            TimerText.Text = "in " + nextHeartTime.Minutes.ToString("00") + ":" + (nextHeartTime.Seconds + 1).ToString("00");
        }
        else
        {
            TimerText.Text = "FULL";

            plusOne.gameObject.SetActive(false);
            ButtonRefill.EnableButton(false);

            if (ButtonRefill.DoLeadingAnimation == true)
            {
                ButtonRefill.DoLeadingAnimation = false;
            }
        }

        // isActive follows DidBecomeActive and DidBecomeDeactive, so Escape does not close a popup
        // covered by another.
        if (isActive && Input.GetKeyDown (KeyCode.Escape))
        {
            closePopup ();
        }
    }
    
    public override void DidBecomeActive()
    {
        base.DidBecomeActive();
        isActive = true;
    }
    
    public override void DidBecomeDeactive()
    {
        base.DidBecomeDeactive();
        isActive = false;
    }
    
    public void setMode(HeartRefillPopupMode mode)
    {
        popupMode = mode;

        switch (mode) 
        {
        case HeartRefillPopupMode.OutOfHeartsMode:

                Title.Text = Localization.T ("OutOfHearts");
                Cube.GetComponent<SpriteRenderer>().sprite = SadFace;
                Cube.localScale = new Vector3 (1f, 1f, 1f);
                break;
            
        case HeartRefillPopupMode.FillUpHeartsMode:

                Title.Text = Localization.T ("FillUpHearts");
                Cube.GetComponent<SpriteRenderer>().sprite = HappyFace;
                Cube.localScale = new Vector3 (0.9f, 0.9f, 1f);
                break;
        }
    }
    #region privates
    /// <summary>
    /// In out-of-hearts mode, closing outside the level-select scene loads "LevelSelect".
    /// </summary>
    private void closePopup()
    {
        PopupInSceneManager.inst.DespawnPopup(this, false, false);
        if (popupMode == HeartRefillPopupMode.OutOfHeartsMode && SceneManager.inst.currentSceneName.Contains ("LevelSelect") == false)
        {
            SceneManager.inst.LoadScene ("LevelSelect", isHolding: false, isRealMaterial: true);
        }
    }

    private void updateRefillCost()
    {
        var heartToBuy = PPLSDKConfig.inst.HeartSlot - userItemController.Hearts;

        // A negative price is clamped to 0 before display.
        costForRefill = GoldBuyHelper.GetRefillHeartPrice (heartToBuy);

        if (costForRefill < 0)
        {
            costForRefill = 0;
        }

        // The text is assigned only when the value changes, avoiding a text update every frame.
        if (costForRefill.ToString() != RefillCost.Text)
        {
            RefillCost.Text =  costForRefill.ToString();
        }

        // At zero cost the refill-heart label is hidden; nothing here makes it visible again.
        if (costForRefill == 0)
        {
            RefillHeartText.gameObject.SetActive(false);
        }
    }
    #endregion
}
