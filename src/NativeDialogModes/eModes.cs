#region NativeDialog_Constant
/*
	Webview & FastAppDialog
*/
namespace NativeDialogModes
{
	/// <summary>
	/// WEBVIEW_DIALOG_MODE is 0, so it is the default mode value.
	/// </summary>
	public enum eModes
	{
		WEBVIEW_DIALOG_MODE,
		FAST_APP_SWITCH_SHARE_DIALOG
	};
}
#endregion
