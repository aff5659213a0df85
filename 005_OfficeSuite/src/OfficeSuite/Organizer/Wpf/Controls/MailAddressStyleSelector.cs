/*
 * Chooses GroupStyle for a RecipientViewModel whose RecipientType is Group and ItemStyle for other
 * recipient types; each item is expected to be a RecipientViewModel.
 */
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace OfficeSuite.Organizer.Wpf.Controls;

public class MailAddressStyleSelector : StyleSelector
{
    public Style ItemStyle { get; set; }
    public Style GroupStyle { get; set; }

    public override Style SelectStyle(object item, DependencyObject container)
    {
        if ((item as RecipientViewModel).RecipientType == RecipientType.Group)
        {
            return GroupStyle;
        }

        return ItemStyle;
    }
}
