/*
 * Turns a mail message list drop event's arguments into their Data payload. A null argument yields
 * Binding.DoNothing, so the binding target is left unchanged.
 */
namespace OfficeSuite.Mail.Wpf.Converters;

using System.Windows.Data;
using OfficeSuite.Mail.Common.EventArguments;
using OfficeSuite.Organizer.Wpf.Converters;

public class MailMessagesDroppedConverter : EventArgsConverterBase<MailMessageListDroppedEventArgs>
{
    protected override object Convert(MailMessageListDroppedEventArgs value, object parameter)
    {
        var eventArgs = value;
        if (eventArgs != null)
        {
            return eventArgs.Data;
        }
        return Binding.DoNothing;
    }
}
