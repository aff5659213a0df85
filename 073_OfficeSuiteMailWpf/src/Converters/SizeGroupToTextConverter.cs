/*
 * Value converter that turns a SizeGroup into a localized size label followed by its range,
 * formatted by FileSizeUtils. Tiny shows "(< end)", Enormous shows "(> start)", and every other
 * type shows "(start - end)". The label map is static and filled by the first instance.
 * ConvertBack always throws NotImplementedException.
 */
using OfficeSuite.Mail.Wpf.CollectionView;
using OfficeSuite.Mail.Wpf.CollectionView.Groups;
using OfficeSuite.Mail.Wpf.Utils;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

namespace OfficeSuite.Mail.Wpf.Converters
{
    internal class SizeGroupToTextConverter : IValueConverter
    {
        private ILocalizationService localization = CommonServiceLocator.ServiceLocator.Current.GetInstance<ILocalizationService>();

        private static Dictionary<SizeGroupType, string> sizeGroupTypeToStringMap;
        /// <summary>
        /// As in the received-date converter, only the first instance localizes the labels, and all
        /// instances share them.
        /// </summary>
        public SizeGroupToTextConverter()
        {
            if (sizeGroupTypeToStringMap == null)
            {
                sizeGroupTypeToStringMap = new Dictionary<SizeGroupType, string>
                {
                    { SizeGroupType.None, string.Empty },
                    { SizeGroupType.Tiny, localization.Localize("OSM_MailListView_SizeGroup_TinyHeaderText") },
                    { SizeGroupType.Small, localization.Localize("OSM_MailListView_SizeGroup_SmallHeaderText") },
                    { SizeGroupType.Medium, localization.Localize("OSM_MailListView_SizeGroup_MediumHeaderText") },
                    { SizeGroupType.Large, localization.Localize("OSM_MailListView_SizeGroup_LargeHeaderText") },
                    { SizeGroupType.VeryLarge, localization.Localize("OSM_MailListView_SizeGroup_VeryLargeHeaderText") },
                    { SizeGroupType.Huge, localization.Localize("OSM_MailListView_SizeGroup_HugeHeaderText") },
                    { SizeGroupType.Enormous, localization.Localize("OSM_MailListView_SizeGroup_EnormousHeaderText") }
                };
            }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string str = string.Empty;
            // Value must be a SizeGroup; any other value makes item null, and reading Type throws.
            SizeGroup item = value as SizeGroup;
            // Tiny shows only its upper bound and Enormous only its lower bound, because these two
            // sizes are the open-ended ends of the scale.
            if (item.Type == SizeGroupType.Tiny)
            {
                str = "< " + FileSizeUtils.GetHumanReadableFileSize(item.Range.End);
            }
            else if (item.Type == SizeGroupType.Enormous)
            {
                str = "> " + FileSizeUtils.GetHumanReadableFileSize(item.Range.Start);
            }
            else
            {
                str = FileSizeUtils.GetHumanReadableFileSize(item.Range.Start) + " - " + FileSizeUtils.GetHumanReadableFileSize(item.Range.End);
            }
            // The map indexer throws KeyNotFoundException for a type without an entry. For
            // example, Medium gives its label, then " (", the start and end sizes joined by " - ",
            // then ")".
            return sizeGroupTypeToStringMap[item.Type] + " (" + str + ")";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
