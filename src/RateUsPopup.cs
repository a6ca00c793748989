/*
 * Asks the player to rate the game; the popup shows as soon as Init runs. "Later" just closes it.
 * "Rate" records in persistent storage that the rating was shown, opens the store review page for
 * the platform and closes the popup.
 */
using UnityEngine;
using TALLANOR;

public class RateUsPopup : FoldingPopup
{
    public Button2D ButtonRate;
    public Button2D ButtonLater;
    public RateUsPopup()
    {

    }

    public override void Start()
    {
        base.Start();
    }

    public override void Init(string param)
    {
        base.Init(param);
        this.toShow = true;
    }

    public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
    {
        if (ButtonLater != null && ButtonLater.ProcessInput(pressed, hold, released, ray))
        {
            PopupInSceneManager.inst.DespawnPopup(this, false, false);
            return true;
        }

        if (ButtonRate != null && ButtonRate.ProcessInput(pressed, hold, released, ray))
        {
            // The "RatingShown" flag is written before the store is opened, so it is stored even
            // if opening the URL leaves the app.
            PersistentStorage.SetString("RatingShown", "Yes");
            // Android gets a store link; every other platform gets the second URL.
            if (Application.platform == RuntimePlatform.Android)
            {
                Application.OpenURL("market://details?id=YOUR_ANDROID_PACKAGE_ID");
            }
            else
            {
                Application.OpenURL("http://itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?id=YOUR_APP_STORE_ID&pageNumber=0&sortOrdering=2&type=Purple+Software&mt=8");
            }
            PopupInSceneManager.inst.DespawnPopup(this, false, false);
            return true;
        }

        return false;
    }
}
