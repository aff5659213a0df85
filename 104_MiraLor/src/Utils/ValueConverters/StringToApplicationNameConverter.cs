/*
 * Converts a Module value to its localized application name. Despite the class name, only Module
 * input is handled, not strings.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using QuareFen.Localization.Resources;
using OfficeSuite.Localization;

namespace MiraLor.Utils.ValueConverters;

public class StringToApplicationNameConverter : BaseValueConverter
{
    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Every listed module maps to a short application name except OfficeSuite, which gets the
        // full suite name.
        if (value is Module module)
        {
            switch (module)
            {
                case OfficeSuite.Localization.Module.Documents:
                    return InternationalStrings.DocumentsShortApplicationName;
                case OfficeSuite.Localization.Module.Sheets:
                    return InternationalStrings.SheetsShortApplicationName;
                case OfficeSuite.Localization.Module.Slides:
                    return InternationalStrings.SlidesShortApplicationName;
                case OfficeSuite.Localization.Module.Email:
                    return InternationalStrings.MailShortApplicationName;
                case OfficeSuite.Localization.Module.PDFOfficeSuite:
                    return InternationalStrings.PDFOfficeSuiteShortApplicationName;
                case OfficeSuite.Localization.Module.PDFEditor:
                    return InternationalStrings.PDFExtraShortApplicationName;
                case OfficeSuite.Localization.Module.TelreZo:
                    return InternationalStrings.TelreZoShortApplicationName;
                case OfficeSuite.Localization.Module.OfficeSuite:
                    return InternationalStrings.OfficeSuiteName;
            }
        }
        // Input that is not a Module, including strings and null, and any module without a case,
        // returns Binding.DoNothing, so the target keeps its current value.
        return Binding.DoNothing;
    }
}
