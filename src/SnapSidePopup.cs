using UnityEngine;
using TALLANOR;

/// <summary>
/// Popup that slides in from the side of the screen, closed by its buttonClose.
/// </summary>
public class SnapSidePopup : BasePopup
{
	public Button2D buttonClose;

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
