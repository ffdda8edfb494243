/*
 * Two values, 0 and 1; an unset field defaults to WEBVIEW_DIALOG_MODE.
 */
namespace NativeDialogModes
{
	public enum eModes
	{
		WEBVIEW_DIALOG_MODE,
		FAST_APP_SWITCH_SHARE_DIALOG
	}
}
