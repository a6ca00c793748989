/*
 * Confirmation popup whose confirm and cancel paths both point to the same close button.
 */
using UnityEngine;
using UnityEngine.UI;

public class StickOutRangePopup : BaseConfirmationPopup {

	protected override string ConfirmButtonPath
	{
		get
		{
			return "RootContainer/Main/ButtonContainer/ButtonClose";
		}
	}

	protected override string CancelButtonPath
	{
		get
		{
			return "RootContainer/Main/ButtonContainer/ButtonClose";
		}
	}

}
