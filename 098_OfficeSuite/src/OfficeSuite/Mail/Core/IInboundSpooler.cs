using System;
using OfficeSuite.Mail.Core.EventArguments;
using OfficeSuite.Organizer.Core.Tasks;

namespace OfficeSuite.Mail.Core;

/// <summary>
/// Runs the commands that read an account's server (synchronization, downloads) in their queue.
/// </summary>
public interface IInboundSpooler : ISpooler
{
    int SelectedFolderId { get; set; }

    int InboxFolderId { get; set; }

    event EventHandler<CalendarItemReceivedEventArgs> CalendarItemReceived;

    void RaiseCalendarReceived(CalendarItemReceivedEventArgs eventArgs);
}
