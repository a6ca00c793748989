using UnityEngine;
using TALLANOR;

/// <summary>
/// Shown on the last map node: the levels that follow are not out yet. Closing hands the popup's
/// parameter back to the caller.
/// </summary>
public class ComingSoonPopup : SnapCenterPopup
{
	public Button2D buttonClose;
	public TextCtrl TitleText;
	public TextCtrl MessageText;

	private string param = string.Empty;

	public override void Init(string param)
	{
		base.Init(param);
		this.param = param;
	}

	public override void Start()
	{
		base.Start();
		toShow = true;
		SetAllText();
	}

	public override void SetAllText()
	{
		TitleText.Text = Localization.T("ComingSoon");
		MessageText.Text = Localization.T("ComingSoonMessage");
	}

	public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
	{
		if (buttonClose != null && buttonClose.ProcessInput(pressed, hold, released, ray))
		{
			PopupInSceneManager.inst.DespawnPopup(this);
			if (callback != null)
			{
				callback(param);
			}
			return true;
		}

		return false;
	}
}
