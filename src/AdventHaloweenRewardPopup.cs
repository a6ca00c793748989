/*
 * Shows a reward popup whose booster sprite is set by SetupSprite, from either a BoosterTypeDef
 * value or an item name string. It closes itself when the OK button reports a press. ProcessInput
 * is the only path that closes it: it destroys the button, raises ClosingPopup and asks
 * PopupInSceneManager to despawn the popup.
 */
using UnityEngine;
using TALLANOR;

public class AdventHaloweenRewardPopup : SnapCenterPopup
{
    [SerializeField]
    private Button2D buttonOK;
    
	[HideInInspector]
    public bool ClosingPopup;
    [SerializeField]
    private SwitchSprite booster;
    
    public override void Start()
    {
        base.Start();
        toShow = true;
    }

    public void SetupSprite(BoosterTypeDef BoosterType)
    {
        string SpriteName = "Booster_" + BoosterType.ToString();

        // Coin leaves the current sprite in place; any other value, e.g. ShuffleBoard, selects the
        // sprite named Booster_ShuffleBoard.
        if (BoosterType != BoosterTypeDef.Coin)
        {
            booster.ChangeSprite(SpriteName);
        }
    }

    public void SetupSprite(string itemname)
    {
        string SpriteName = string.Empty;

        // Maps four item ids to the same Booster_ names the enum overload builds; an unknown id,
        // or null, falls to default and shows gold_popup.
        switch (itemname)
        {
            case "destroy_object":
                SpriteName = "Booster_" + BoosterTypeDef.DestroyObject;
                break;
            case "shuffle_board":
                SpriteName = "Booster_" + BoosterTypeDef.ShuffleBoard;
                break;
            case "no_time_limitation":
                SpriteName = "Booster_" + BoosterTypeDef.NoTimeLimitation;
                break;
            case "remove_color_cube":
                SpriteName = "Booster_" + BoosterTypeDef.RemoveColorCube;
                break;
            default:
                SpriteName = "gold_popup";
                break;
        }


        booster.ChangeSprite(SpriteName);
    }

    public override void Update()
    {
        base.Update();
    }

    public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
    {
		// Once the popup is marked for destruction, it no longer consumes input.
		if(toDestroy)
			return false;
        if (buttonOK != null)
        {
            if (buttonOK.ProcessInput(pressed, hold, released, ray))
            {
                buttonOK.Destroy();
                ClosingPopup = true;
                Despawn();
                return true;
            }
        }

        return false;
    }

    public void Despawn()
    {
        PopupInSceneManager.inst.DespawnPopup(this, false, false);
    }
}
