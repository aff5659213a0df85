/*
 * Produces tooltip text for mail list rows in a one-way WPF binding. When the bound value is a
 * view model that represents a group, it takes the group's header text from the shared header
 * helper. It then prefixes the localized name of the column the list is grouped by, so a flag
 * group shows "<Flagged column name>: <flagged header text>". Any other value is passed through
 * unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using CommonServiceLocator;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Wpf.CollectionView.Groups;
using OfficeSuite.Mail.Wpf.ViewModels;
using OfficeSuite.Organizer.Wpf.Interfaces;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;

namespace OfficeSuite.Mail.Wpf.Converters;

public class ToolTipConverter : IValueConverter
{
    /// <summary>
    /// The static helper is created on first use of this type, which resolves its localization
    /// service at that moment.
    /// </summary>
    private static readonly GroupHeaderTextConverterHelper
        groupHeaderTextConverterHelper = new();

    private ILocalizationService localization = ServiceLocator.Current.GetInstance<ILocalizationService>();

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var resultValue = value;
        // Ordinary message rows and non-view-model values skip this branch and are returned
        // unchanged.
        if (value is MailMessageSummaryViewModel mailMessageSummaryViewModel && mailMessageSummaryViewModel.IsGroup)
        {
            var group = ((IItemContainer<MailMessageSummaryLight>)mailMessageSummaryViewModel).Item;
            resultValue = groupHeaderTextConverterHelper.GetGroupHeaderText(group);

            var groupName = GetHeaderGroupName(group);
            // An unrecognized group type gives an empty name, so the bare header text is returned
            // without a prefix.
            if (!string.IsNullOrEmpty(groupName))
            {
                resultValue = $"{groupName}: {resultValue}";
            }

            return resultValue;
        }

        return resultValue;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Converting back is not supported, so this converter only works in one-way bindings.
        throw new NotImplementedException();
    }

    /// <summary>
    /// Maps the group's runtime type to the resource key of the matching grid column and localizes
    /// it. It covers the same group types as the header helper.
    /// </summary>
    private string GetHeaderGroupName(MailMessageSummaryLight group)
    {
        var key = string.Empty;
        if (@group is ReceivedDateGroup)
        {
            key = "OSM_GridViewDateColumn";
        }
        else if (@group is SizeGroup)
        {
            key = "OSM_GridViewSizeColumn";
        }
        else if (@group is SubjectGroup)
        {
            key = "OSM_GridViewSubjectColumn";
        }
        else if (@group is FromGroup)
        {
            key = "OSM_GridViewFromColumn";
        }
        else if (@group is ToGroup)
        {
            key = "OSM_GridViewToColumn";
        }
        else if (@group is FlagGroup)
        {
            key = "OSM_GridViewFlaggedColumn";
        }
        else if (@group is DraftGroup)
        {
            key = "OSM_GridViewDraftsColumn";
        }
        else if (@group is AttachmentsGroup)
        {
            key = "OSM_GridViewAttachmentsColumn";
        }
        else if (@group is UnreadGroup)
        {
            key = "OSM_GridViewUnreadColumn";
        }
        else if (@group is ImportanceGroup)
        {
            key = "OSM_GridViewImportanceColumn";
        }

        // Returns an empty name without calling the localization service.
        if (string.IsNullOrEmpty(key))
        {
            return string.Empty;
        }

        return localization.Localize(key);
    }
}
