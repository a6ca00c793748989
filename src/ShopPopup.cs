/*
 * Permanent-booster shop. Start loads the available permanent boosters, binds them to the child
 * booster panels by index, and marks the ones already bought. A panel's tutorial icon opens an
 * information popup for its booster, and its purchase icon opens ShopConfirmPopup with the booster
 * name as parameter, passing the panel's "already purchased" display as the success callback.
 * Closing refreshes the max-heart number on the level-select GUI, since a purchase may have
 * changed it.
 */
using UnityEngine;
using System.Collections.Generic;
using TALLANOR;

using System.Linq;

using static PPLSDK;

public class ShopPopup : SnapCenterPopup
{

	public Button2D ButtonClose;

    private int currentPlayRandomAnimationIndex = -1;
    private float randomAnimationCurrentCountTime = 0;
    private bool isCurrentlyPlayRandomAnim = false;
    private const float RANDOM_INTERVAL = 0.5f;
    private List<BoosterTypeDef> boosterList;
    private List<PanelPermanantBooster> panelBoosterButtonList;

    private List<int> randomAnimationThatAlreadyPlayed;

    public ShopPopup()
    {
    }

	public override void Start()
    {
        base.Start();
        UpdateBoosterDataAndGui();
        AudioManager.inst.PlaySound((int)ADVENTURE_SOUNDS.PermaShopEntry);
    }
	
	public override void Init(string param)
	{
		base.Init(param);
		toShow = true;
	}
	
	public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
	{		
		if(ButtonClose != null && ButtonClose.ProcessInput(pressed, hold, released, ray))
		{			
			PopupInSceneManager.inst.DespawnPopup(this, false, false);
			return true;
		}

        // Panels are checked in order, and the first icon that handles the input ends the loop.
        foreach (PanelPermanantBooster booster in panelBoosterButtonList)
        {
            if (booster.TutorialIcon != null && booster.TutorialIcon.ProcessInput(pressed, hold, released, ray))
            {
                PopupInSceneManager.inst.SpawnPopup(PopupType.BoosterInformationPopUp, booster.BoosterType.ToString());
                return true;
            }
            if (booster.PurchaseIcon != null && booster.PurchaseIcon.ProcessInput(pressed, hold, released, ray))
            {
                // The booster's enum name is the parameter that ShopConfirmPopup.Init maps back to
                // a type; the callback lets a successful purchase update this panel.
                ShopConfirmPopup pr = (ShopConfirmPopup)PopupInSceneManager.inst.SpawnPopup(PopupType.ShopConfirmPopup, booster.BoosterType.ToString());
                pr.SetupUpdatePurchaseIconCallBack(booster.ShowAlreadyPurchaseIcon);
                return true;
            }
        }

		return false;
	}

    public void UpdateBoosterDataAndGui()
    {
        boosterList = new List<BoosterTypeDef>();
        boosterList = BoosterManager.inst.GetAvaliableBoosterByType(BoosterUsageTypeDef.PermanantBooster);

        BoosterManager.inst.CreateBoosterStatusList(boosterList);
        // Registers updateBoosterButtonGUI with the booster manager for status updates.
        BoosterManager.inst.SetupBoosterGuiUpdater(updateBoosterButtonGUI);

        setupBoosterIcon();
        randomAnimationCurrentCountTime = 0;
        isCurrentlyPlayRandomAnim = false;
        currentPlayRandomAnimationIndex = -1;
        randomAnimationThatAlreadyPlayed = new List<int>();
    }

    public override void DespawnPopup()
    {
        base.DespawnPopup();
        LevelSelectGUI.GetInstance().UpdateMaxHeartNumber();
        AudioManager.inst.PlaySound((int)ADVENTURE_SOUNDS.PermaShopExit);
    }

    //Setup sprite to each booster button.
    private void setupBoosterIcon()
    {
        // Panels are collected in hierarchy order, and panel i is given booster i.
        panelBoosterButtonList = GetComponentsInChildren<PanelPermanantBooster>().ToList();

        // Requires at least as many panels as boosters; any extra panels keep their previous
        // booster type.
        for (int i = 0; i < boosterList.Count; i++)
        {
            BoosterTypeDef boosterType = boosterList[i];
            panelBoosterButtonList[i].BoosterType = boosterType;
            panelBoosterButtonList[i].SetupSprite();
        }

        List<string> boosterBoughtList = UserProgressHandler.GetInstance().Controller.GetPermanentBoosters().ToList();
        foreach (var booster in panelBoosterButtonList)
        {
            // Each panel's booster type is looked up in the permanent-booster dictionary and
            // compared with the player's bought list, so every panel's type needs an entry there.
            bool containBooster = boosterBoughtList.Contains(BoosterData.PermanentBoosterDict[booster.BoosterType]);
            if (containBooster == true)
            {
                booster.ShowAlreadyPurchaseIcon();
            }
            else
            {
                // Panels for boosters not yet bought play their first animation instead.
                booster.PlayInitialAnimation(false);
            }
        }
    }

    private void updateBoosterButtonGUI(List<BoosterStatus> boosterStatusList)
    {
        foreach (BoosterStatus boosterStatus in boosterStatusList)
        {
            PanelPermanantBooster panelGmsBooster = null;
            panelGmsBooster = panelBoosterButtonList.FirstOrDefault(booster => booster.BoosterType == boosterStatus.BoosterType);
            if (panelGmsBooster != null)
            {
            }
        }
    }

    private void updateTimeInterval()
    {
        randomAnimationCurrentCountTime += Time.deltaTime;
        if (randomAnimationCurrentCountTime >= RANDOM_INTERVAL)
        {
            if (!isCurrentlyPlayRandomAnim && panelBoosterButtonList.Count > 0)
            {
                int randomAnimationIndex = Random.Range(0, panelBoosterButtonList.Count);
                while (randomAnimationThatAlreadyPlayed.Contains(randomAnimationIndex))
                {
                    randomAnimationIndex = Random.Range(0, panelBoosterButtonList.Count);
                }

                randomAnimationThatAlreadyPlayed.Add(randomAnimationIndex);
                isCurrentlyPlayRandomAnim = true;
                currentPlayRandomAnimationIndex = randomAnimationIndex;
            }
        }
    }

    private void checkIfRandomAnimationIsFinish()
    {
        if (isCurrentlyPlayRandomAnim == true)
        {
            isCurrentlyPlayRandomAnim = false;
            randomAnimationCurrentCountTime = 0;
            currentPlayRandomAnimationIndex = -1;


            if (randomAnimationThatAlreadyPlayed.Count == panelBoosterButtonList.Count)
            {
                randomAnimationThatAlreadyPlayed.Clear();
            }
        }
    }

    void Update()
    {
        updateTimeInterval();
    }

}
