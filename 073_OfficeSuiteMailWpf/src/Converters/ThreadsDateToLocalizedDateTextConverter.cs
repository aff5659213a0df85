/*
 * Produces a mail list row's date text. In Threads mode it gives the folder name instead for a
 * message shown outside its own folder or inside a search folder. Dates from today show the time,
 * dates from yesterday show a localized word, and older dates show the short date.
 */
namespace OfficeSuite.Mail.Wpf.Converters;

using System;
using System.Globalization;
using System.Windows.Data;
using OfficeSuite.Mail.Wpf.Core;
using OfficeSuite.Mail.Wpf.ViewModels;
using OfficeSuite.Mail.Wpf.ViewModels.MailListViewModels;

public class ThreadsDateToLocalizedDateTextConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        // Expected inputs: 0 view mode, 1 list view model, 2 row item, 3 account id as ulong, 4
        // main layout view model, 5 DateTime. The unboxing casts throw if slot 3 or slot 5 holds
        // another type.
        var viewModel = values[4] as MainLayoutMailListViewModel2;
        if (values[2] != null && viewModel != null)
        {
            var accountIdentifier = (ulong)values[3];
            var date = (DateTime)values[5];

            if ((ViewMode)values[0] == ViewMode.Threads)
            {
                if (values[2] is MailMessageListItemViewModel messageListItemViewModel)
                {
                    if ((values[1] is FolderMailListViewModel2 viewModel2 && viewModel2.AccountFolder.FolderId != messageListItemViewModel.FolderId)
                        || values[1] is SearchFolderMailListViewModel2)
                    {
                        // The folder name comes from an async method whose result is taken
                        // synchronously through GetAwaiter().GetResult(), which blocks the calling
                        // thread until the method completes.
                        return viewModel.GetMailListItemFolderNameAsync(messageListItemViewModel)
                            .GetAwaiter()
                            .GetResult();
                    }
                }
            }

            if (values[2] is MailListItemViewModel)
            {
                return DateToLocalizedDateTextHelper.ConvertDate(date);
            }
        }

        return Binding.DoNothing;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}

internal static class DateToLocalizedDateTextHelper
{
    public static string ConvertDate(DateTime date)
    {
        // The comparison uses the local clock. For example, if today is the 10th, a date on the
        // 9th gives the yesterday text.
        if (date.Date == DateTime.Now.Date)
        {
            return date.ToShortTimeString();
        }

        if (date.Date == DateTime.Now.Date.AddDays(-1))
        {
            return OfficeSuite.Localization.Resources.OfficeStrings.OSM_Yesterday;
        }

        if (date.Year == DateTime.Now.Year)
        {
            return date.ToShortDateString();
        }

        return date.ToShortDateString();
    }
}
