namespace OfficeSuite.Mail.Core.Imap
{
	/// <summary>
	/// Queues a remote folder so its unsolicited server messages are handled.
	/// </summary>
	public interface IUnsolicitedMessageQueueDispatcher
	{
		void Post(RemoteFolder remoteFolder);
	}
}
