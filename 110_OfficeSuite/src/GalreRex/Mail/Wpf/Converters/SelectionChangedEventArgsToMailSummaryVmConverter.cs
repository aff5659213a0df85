/*
 * Turns a WPF SelectionChangedEventArgs into an EmailListViewSelectionChangedEventArgs that holds
 * only the MailMessageSummaryViewModel items that were added and removed. The base class casts the
 * incoming args before this runs.
 */
using OfficeSuite.Organizer.Wpf.Events;
using GalreRex.Mail.Wpf.ViewModels;
using System.Linq;
using System.Windows.Controls;

namespace GalreRex.Mail.Wpf.Converters
{
    internal class SelectionChangedEventArgsToMailSummaryVmConverter : EventArgsConverterBase<SelectionChangedEventArgs>
    {
        protected override object Convert(SelectionChangedEventArgs value, object parameter)
        {
            // OfType drops items of any other type, so either array can be empty but never null.
            EmailListViewSelectionChangedEventArgs args = new EmailListViewSelectionChangedEventArgs
            {
                AddedItems = value.AddedItems.OfType<MailMessageSummaryViewModel>().ToArray(),
                RemovedItems = value.RemovedItems.OfType<MailMessageSummaryViewModel>().ToArray()
            };

            return args;
        }
    }
}
