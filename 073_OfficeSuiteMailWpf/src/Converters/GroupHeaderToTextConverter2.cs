/*
 * Builds group header text for a virtualized mail list. The converter handles only top-level
 * (Level 0) virtual items and asks a shared helper for their text, passing the current sort type
 * from the bindable SortTypeProvider. The helper picks a format for each sort type and casts the
 * group data to the matching group class. A sort type the helper does not handle returns null,
 * which the converter turns into Binding.DoNothing.
 */
namespace OfficeSuite.Mail.Wpf.Converters;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using CommonServiceLocator;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.DataVirtualization;
using OfficeSuite.Organizer.Wpf.DataVirtualization.Groups;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;

/// <summary>
/// Deriving from DependencyObject lets SortTypeProvider be set through a binding in XAML.
/// </summary>
internal class GroupHeaderToTextConverter2 : DependencyObject, IValueConverter
{
    public static readonly DependencyProperty SortTypeProviderProperty = DependencyProperty.Register("SortTypeProvider", typeof(ISortTypeProvider), typeof(GroupHeaderToTextConverter2), new PropertyMetadata());

    private static GroupHeaderTextConverterHelper2 groupHeaderTextConverterHelper = new GroupHeaderTextConverterHelper2();

    public ISortTypeProvider SortTypeProvider
    {
        get
        {
            return (ISortTypeProvider)base.GetValue(SortTypeProviderProperty);
        }

        set
        {
            base.SetValue(SortTypeProviderProperty, value);
        }
    }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        object converted = null;
        // Only Level 0 items get text. SortTypeProvider must be set by then, or reading SortType
        // from it throws on null.
        if (value is VirtualItem item && item.Level == 0)
        {
            converted = groupHeaderTextConverterHelper.GetGroupHeaderText(this.SortTypeProvider.SortType, item.Data);
        }

        return converted ?? Binding.DoNothing;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}

internal class GroupHeaderTextConverterHelper2
{
    private static readonly DateGroupToTextProvider dateGroupToTextProvider = new DateGroupToTextProvider();

    private static readonly SizeGroupToTextProvider sizeGroupToTextProvider = new SizeGroupToTextProvider();

    private static Dictionary<SizeGroupType, SizeRange> sizeRangeLookup;

    private ILocalizationService localization = ServiceLocator.Current.GetInstance<ILocalizationService>();

    public object GetGroupHeaderText(SortType sortType, object group)
    {
        object converted = null;

        // Each branch casts the group to the class that its sort type produces, so group data of
        // another class throws InvalidCastException.
        if (sortType == SortType.ReceivedDate || sortType == SortType.SentDate)
        {
            var item = (DateGroup)group;
            return dateGroupToTextProvider.GetGroupHeaderText(item.Type, item.Date);
        }

        if (sortType == SortType.Size)
        {
            var item = (SizeGroup)group;

            // The size range table is built lazily, once, and kept in a static field for all
            // helper instances. ToDictionary throws if two ranges share a Type.
            if (sizeRangeLookup == null)
            {
                sizeRangeLookup = SizeGroupLookup.CreateRanges().ToDictionary(range => range.Type);
            }

            // A SizeGroupType with no range in the table throws KeyNotFoundException.
            var range = sizeRangeLookup[item.Type];
            return sizeGroupToTextProvider.GetGroupHeaderText(item.Type, range.Range);
        }

        if (sortType == SortType.Subject)
        {
            var item = (StringGroup)group;

            // IsNullOrWhiteSpace treats null, empty and all-blank subjects alike; for example, "
            // " shows the no-subject header.
            if (string.IsNullOrWhiteSpace(item.Text))
            {
                return OfficeStrings.OSM_MailListView_SubjectGroup_NoSubjectHeaderText;
            }

            return item.Text;
        }

        if (sortType == SortType.Sender)
        {
            var item = (StringGroup)group;

            // A blank sender uses the generic empty-value text, while blank subjects and blank To
            // values have their own header text.
            if (string.IsNullOrWhiteSpace(item.Text))
            {
                return OfficeStrings.OSM_EmptyValue;
            }

            return item.Text;
        }

        if (sortType == SortType.To)
        {
            var item = (StringGroup)group;

            if (string.IsNullOrWhiteSpace(item.Text))
            {
                return OfficeStrings.OSM_MailListView_ToGroup_NoToHeaderText;
            }
            else
            {
                return item.Text;
            }
        }

        if (sortType == SortType.Draft)
        {
            var item = (BooleanGroup)group;

            if (item.Boolean)
            {
                return OfficeStrings.OSM_MailListView_DraftGroup_DraftHeaderText;
            }

            return OfficeStrings.OSM_MailListView_DraftGroup_NotDraftHeaderText;
        }

        if (sortType == SortType.Attachments)
        {
            var item = (BooleanGroup)group;

            if (item.Boolean)
            {
                return OfficeStrings.OSM_MailListView_AttachmentsGroup_HasAttachmentsHeaderText;
            }

            return OfficeStrings.OSM_MailListView_AttachmentsGroup_NoAttachmentsHeaderText;
        }

        if (sortType == SortType.Importance)
        {
            var item = (EnumGroup)group;

            // Importance is read as an integer: 2 maps to high, 1 to normal, and any other value,
            // such as 0, to low.
            if (item.IntValue == 2)
            {
                return OfficeStrings.OSM_MailListView_ImportanceGroup_HighHeaderText;
            }

            if (item.IntValue == 1)
            {
                return OfficeStrings.OSM_MailListView_ImportanceGroup_NormalHeaderText;
            }

            return OfficeStrings.OSM_MailListView_ImportanceGroup_LowHeaderText;
        }

        // Sort types without a branch fall through to null.
        return converted;
    }
}
