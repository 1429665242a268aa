namespace NativeDialogModes
{
    /// <summary>
    /// Enum of Plugin eModes
    /// currently there are two modes:
    /// 
    /// Mode 1: WEBVIEW_DIALOG_MODE
    /// Opens a webview and shows the given URL
    /// iOS and Android supported
    /// 
    /// Mode 2: FAST_APP_SWITCH_SHARE_DIALOG
    /// Shows a native sharing dialog. User can for e.g. choose between Facebook, Email or Whatsapp
    /// iOS supported only yet.
    /// </summary>
	public enum eModes {
		/// <summary>
		/// The modes are numbered from zero, so keep the values stable when adding one.
		/// </summary>
		WEBVIEW_DIALOG_MODE=0, //iOS und Android
		FAST_APP_SWITCH_SHARE_DIALOG=1, //nur fuer iOS
	}
}
