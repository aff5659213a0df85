/*
 * Cancelable event data for a mail view context change, carrying the virtual item involved.
 */
using System.ComponentModel;
using OfficeSuite.Organizer.Wpf.DataVirtualization;

namespace OfficeSuite.Mail.Wpf.Events
{
	public class MailViewContextChangingEventArgs : CancelEventArgs
	{
		public MailViewContextChangingEventArgs(VirtualItem virtualItem)
		{
			VirtualItem = virtualItem;
		}

		public VirtualItem VirtualItem { get; }
	}
}
