/*
 * Callback contract through which synchronization reports received calendar items and newly
 * created sent messages.
 */
using OfficeSuite.Mail.Core.EventArguments;

namespace OfficeSuite.Mail.Core.Interfaces
{
    public interface ISynchronizationObserver
    {
        void RaiseCalendarReceived(CalendarItemReceivedEventArgs eventArgs);
        void RaiseSentMessagesCreated(SentMessagesCreatedEventArgs eventArgs);
    }
}
