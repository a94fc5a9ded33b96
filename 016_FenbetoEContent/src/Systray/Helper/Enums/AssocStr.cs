/*
 * Numbered from Command = 1, each following name one higher, so Executable is 2, AppIconReference
 * 23 and Max 24.
 */
namespace Fenbeto.EContent.Systray.Helper.Enums
{
	public enum AssocStr
	{
		Command = 1,
		Executable,
		FriendlyDocName,
		FriendlyAppName,
		NoOpen,
		ShellNewValue,
		DDECommand,
		DDEIfExec,
		DDEApplication,
		DDETopic,
		InfoTip,
		QuickTip,
		TileInfo,
		ContentType,
		DefaultIcon,
		ShellExtension,
		DropTarget,
		DelegateExecute,
		Supported_Uri_Protocols,
		ProgID,
		AppID,
		AppPublisher,
		AppIconReference,
		Max
	}
}
