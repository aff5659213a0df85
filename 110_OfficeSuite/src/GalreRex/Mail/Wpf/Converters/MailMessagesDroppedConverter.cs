/*
 * Extracts the dropped mail-message data from a message-list drop event's arguments, or
 * Binding.DoNothing when the arguments are null.
 */
using System.Windows.Data;
using GalreRex.Mail.Cef;
using GalreRex.Mail.Common.EventArguments;

namespace GalreRex.Mail.Wpf.Converters
{
    public class MailMessagesDroppedConverter : EventArgsConverterBase<MailMessageListDroppedEventArgs>
    {
        protected override object Convert(MailMessageListDroppedEventArgs value, object parameter)
        {
            return value != null ? (object)value.Data : Binding.DoNothing;
        }
    }
}
