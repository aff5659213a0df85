/*
 * Turns an AccountItemsPasted event's arguments into its Items collection. A null argument yields
 * Binding.DoNothing, so the binding target keeps its value.
 */
namespace OfficeSuite.Mail.Wpf.Converters;

using System.Windows.Data;
using OfficeSuite.Mail.Cef;
using OfficeSuite.Organizer.Wpf.Converters;

public class AccountItemsPastedConverter : EventArgsConverterBase<AccountItemsPastedEventArgs>
{
    protected override object Convert(AccountItemsPastedEventArgs value, object parameter)
    {
        var eventArgs = value;
        if (eventArgs != null)
        {
            return eventArgs.Items;
        }
        return Binding.DoNothing;
    }
}
