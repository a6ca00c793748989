using UnityEngine;

/// <summary>
/// Popup that opens in the middle of the screen. Its "Anim" child plays the open and close
/// animations; a popup with a friend panel sets friendPanel in the prefab.
/// </summary>
public class SnapCenterPopup : BasePopup
{
	public FriendPanel friendPanel;

	public virtual void Start()
	{
		node = transform.FindChild("Anim");
	}

	public override void DespawnPopup()
	{
		base.DespawnPopup();
		toDestroy = true;
	}
}
