/*
 * Enumerates status bar states; Idle comes first and is the default, and each RealName equals its
 * member name.
 */
namespace GalreRex.Mail.Wpf.ViewModels
{
	using GalreRex.Framework;

	public enum StatusBarStatus
	{
		[RealName("Idle")]
		Idle,

		[RealName("Offline")]
		Offline,

		[RealName("SyncingFolders")]
		SyncingFolders,

		[RealName("SyncingMessages")]
		SyncingMessages
	}
}
