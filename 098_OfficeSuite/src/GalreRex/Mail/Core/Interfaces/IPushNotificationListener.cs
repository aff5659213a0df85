/*
 * An activatable contract that also exposes a readable and writable idle folder id.
 */
using OfficeSuite.Organizer.Common.Interfaces;

namespace OfficeSuite.Mail.Core.Interfaces
{
	public interface IPushNotificationListener : IActivatable
	{
		int IdleFolderId { get; set; }
	}
}
