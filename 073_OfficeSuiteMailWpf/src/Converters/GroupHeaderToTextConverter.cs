/*
 * Produces header text for a mail list row only when the row's summary view model is a group, and
 * gets the text from a static helper shared by all instances. Rows that aren't groups, or a null
 * result from the helper, yield Binding.DoNothing.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Wpf.ViewModels;
using OfficeSuite.Organizer.Wpf.Interfaces;

namespace OfficeSuite.Mail.Wpf.Converters;

internal class GroupHeaderToTextConverter : IValueConverter
{
    private static readonly GroupHeaderTextConverterHelper
        groupHeaderTextConverterHelper = new();

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        object retVal = null;
        if (value is MailMessageSummaryViewModel mailMessageSummaryViewModel && mailMessageSummaryViewModel.IsGroup)
        {
            // The explicit interface cast exposes the wrapped summary item that the helper
            // formats.
            var group = ((IItemContainer<MailMessageSummaryLight>)mailMessageSummaryViewModel).Item;
            retVal = groupHeaderTextConverterHelper.GetGroupHeaderText(group);
        }

        return retVal ?? Binding.DoNothing;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
