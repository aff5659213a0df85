/*
 * DependencyObject-based converter, so SortTypeProvider can be bound in XAML. It turns a
 * non-string group value into "header: text", where the header is the localized column name for
 * the provider's current sort type and the text comes from a helper shared by every instance. Null
 * and string values pass through unchanged. The localization service is fetched from
 * ServiceLocator when the converter is constructed, so the locator must be configured before the
 * converter is created.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using CommonServiceLocator;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;

namespace OfficeSuite.Mail.Wpf.Converters;

public class ToolTipConverter2 : DependencyObject, IValueConverter
{
    public static readonly DependencyProperty SortTypeProviderProperty
            = DependencyProperty.Register("SortTypeProvider", typeof(ISortTypeProvider), typeof(ToolTipConverter2), new PropertyMetadata());

    public ISortTypeProvider SortTypeProvider { get => (ISortTypeProvider)GetValue(SortTypeProviderProperty); set => SetValue(SortTypeProviderProperty, value); }
    /// <summary>
    /// Static, so one helper serves every converter instance.
    /// </summary>
    private static GroupHeaderTextConverterHelper2 groupHeaderTextConverterHelper = new GroupHeaderTextConverterHelper2();

    private ILocalizationService localization =
        ServiceLocator.Current.GetInstance<ILocalizationService>();

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        object result = value;
        // Only non-null, non-string values are formatted; SortTypeProvider must be set by then,
        // since it is read without a null check.
        if (value != null && value is not string)
        {
            var sortType = SortTypeProvider.SortType;
            var headerName = GetHeaderGroupName(sortType);

            // Example: with SortType.Sent the result is the Sent column text, then a colon and a
            // space, then the helper's text for the value.
            result = $"{headerName}: {groupHeaderTextConverterHelper.GetGroupHeaderText(sortType, value)}";
        }
        return result;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Sort types not listed below leave the header empty, so the tooltip starts with ": ".
    /// </summary>
    private string GetHeaderGroupName(SortType sortType)
    {
        string headerGroupName = string.Empty;

        if (sortType == SortType.Received)
        {
            headerGroupName = OfficeStrings.OSM_GridViewReceivedColumn;
        }
        else if (sortType == SortType.Sent)
        {
            headerGroupName = OfficeStrings.OSM_GridViewSentColumn;
        }
        else if (sortType == SortType.Size)
        {
            headerGroupName = OfficeStrings.OSM_GridViewSizeColumn;
        }
        else if (sortType == SortType.Subject)
        {
            headerGroupName = OfficeStrings.OSM_GridViewSubjectColumn;
        }
        else if (sortType == SortType.Sender)
        {
            headerGroupName = OfficeStrings.OSM_GridViewFromColumn;
        }
        else if (sortType == SortType.Receiver)
        {
            headerGroupName = OfficeStrings.OSM_GridViewToColumn;
        }
        else if (sortType == SortType.Flagged)
        {
            headerGroupName = OfficeStrings.OSM_GridViewFlaggedColumn;
        }
        else if (sortType == SortType.Drafts)
        {
            headerGroupName = OfficeStrings.OSM_GridViewDraftsColumn;
        }
        else if (sortType == SortType.Attachment)
        {
            headerGroupName = OfficeStrings.OSM_GridViewAttachmentsColumn;
        }
        else if (sortType == SortType.Unread)
        {
            headerGroupName = OfficeStrings.OSM_GridViewUnreadColumn;
        }
        else if (sortType == SortType.Priority)
        {
            headerGroupName = OfficeStrings.OSM_GridViewImportanceColumn;
        }

        // Falls back to empty if a resource lookup returns null.
        return headerGroupName ?? string.Empty;
    }
}
