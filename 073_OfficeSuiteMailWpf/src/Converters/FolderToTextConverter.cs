namespace OfficeSuite.Mail.Wpf.Converters;

using System;
using System.Globalization;
using System.Windows.Data;
using OfficeSuite.Organizer.Wpf.Core;

/// <summary>
/// Picks the sender label for folders flagged ShowSenders and the recipient label for every other
/// folder.
/// </summary>
public class FolderToTextConverter : IValueConverter
{
    public string SenderText { get; set; }

    public string RecipientText { get; set; }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // A null value throws on the unbox.
        var folderOptions = (FolderOptions)value;

        if (folderOptions.HasFlag(FolderOptions.ShowSenders))
        {
            return this.SenderText;
        }

        return this.RecipientText;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return Binding.DoNothing;
    }
}
