/*
 * Declares a single Post operation taking a remote folder.
 */
namespace OfficeSuite.Mail.Core.Imap
{
	internal interface IUnsolicitedMessageQueueDispatcher
	{
		void Post(RemoteFolder remoteFolder);
	}
}
