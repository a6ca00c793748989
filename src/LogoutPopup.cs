/*
 * Asks the player to log out or close. On logout it resets account-bound data to guest defaults,
 * requests a reload of the game screen and records the logout for analytics.
 */
using UnityEngine;
using TALLANOR;
using PathologicalGames;

public class LogoutPopup : SnapCenterPopup
{
    public Button2D buttonLogout;
    public Button2D buttonClose;

    public override void Start()
    {
        base.Start();
        toShow = true;
    }

    public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
    {
        // Close is checked first, so it wins if both buttons report input in the same call.
        if (buttonClose != null && buttonClose.ProcessInput(pressed, hold, released, ray))
        {
            PopupInSceneManager.inst.DespawnPopup(this);
            return true;
        }
        else if (buttonLogout != null && buttonLogout.ProcessInput(pressed, hold, released, ray))
        {
            LoginHelper.GetInstance().Logout();
            BundlePackagemanager.ResetBundleStatus();

            //Refresh All Counter, Settings and Player Data as Guest LogOut
            UserProgressHandler.GetInstance().Controller.IncreaseLevelPlayCount(1);
            // Level 1 is selected and all default player data regenerated before the GameScreen
            // load is requested.
            LevelDataManager.SelectLevelById(1);

            CollectiveManager.GenerateDefaultPlayerData();
            DailyQuestManager.GenerateDefaultPlayerData();
            AchievementManager.GenerateDefaultPlayerData();

            SceneManager.inst.LoadScene("GameScreen", false, true);

            // Time calculator count logout
            sendLogOutToAnalytic();
        }

        // A logout press is not reported as consumed.
        return false;
    }

    // Time Calculater: Count logout
    private void sendLogOutToAnalytic()
    {
        // [Collective 80] Logout link
        CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.LifetimeAmountOfFacebookLogout);

        CollectiveManager.SaveCollectiveData();
        int uniqDay = CollectiveManager.CountCollectionDataById("CDID0083");
        // The unique-day count read from collection data is sent to analytics together with the
        // screen name.
        AnalyticsHelper.getInstance().FBLogOut("AdventureScreen", uniqDay);
    }

}
