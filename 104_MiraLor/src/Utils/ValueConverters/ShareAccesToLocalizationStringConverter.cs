/*
 * Converts a ShareAccess value to its localized label.
 */
using System;
using System.Globalization;
using QuareFen.Localization.Resources;
using OfficeSuite.BrivoVia.Data;

namespace MiraLor.Utils.ValueConverters
{
    public class ShareAccesToLocalizationStringConverter : BaseValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is ShareAccess shareAccess)
            {
                switch (shareAccess)
                {
                    case ShareAccess.None: return SharedStrings.ShareAccessNone;
                    case ShareAccess.Read: return SharedStrings.ShareAccessRead;
                    case ShareAccess.Write: return SharedStrings.ShareAccessWrite;
                }
            }

            // Any other ShareAccess value, and any input that is not a ShareAccess (null
            // included), gets the fixed, unlocalized text "unknown".
            return "unknown";
        }
    }
}
