/*
 * Turns a SelectionChangedEventArgs into an EmailListViewSelectionChangedEventArgs that carries
 * only the added and removed items of type MailMessageSummaryViewModel, dropping every other item
 * type.
 */
using System.Windows.Controls;
using OfficeSuite.Mail.Wpf.Events;
using OfficeSuite.Mail.Wpf.ViewModels;
using OfficeSuite.Organizer.Wpf.Converters;

namespace OfficeSuite.Mail.Wpf.Converters;

internal class SelectionChangedEventArgsToMailSummaryVmConverter : EventArgsConverterBase<SelectionChangedEventArgs>
{
    protected override object Convert(SelectionChangedEventArgs value, object parameter)
    {
        return new EmailListViewSelectionChangedEventArgs()
        {
            AddedItems = value.AddedItems.OfType<MailMessageSummaryViewModel>().ToArray(),
            RemovedItems = value.RemovedItems.OfType<MailMessageSummaryViewModel>().ToArray()
        };
    }
}
