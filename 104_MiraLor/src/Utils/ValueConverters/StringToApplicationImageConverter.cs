/*
 * Maps a Module value to the name of its application image, returned as a string key rather than
 * an image.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using OfficeSuite.Localization;

namespace MiraLor.Utils.ValueConverters;

public class StringToApplicationImageConverter : BaseValueConverter
{
    /// <summary>
    /// Virtual so a subclass can supply its own map. Convert reads through this property, so an
    /// override replaces this map rather than merging with it.
    /// </summary>
    protected virtual Dictionary<Module, string> ApplicationImageMappings { get; } = new()
    {
        { Module.Documents, "Documents" },
        { Module.Email, "Mail" },
        { Module.PDFOfficeSuite, "PDFModule" },
        { Module.Sheets, "SheetsLogo" },
        { Module.Slides, "SlidesLogo" },
        { Module.PDFEditor, "PDFExtra_app" }
    };

    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {

        if (value is Module module)
        {

            if (ApplicationImageMappings.TryGetValue(module, out string imageName))
            {
                return imageName;
            }
        }
        // Input that is not a Module, and modules with no entry such as TelreZo, leave the binding
        // target unchanged.
        return Binding.DoNothing;
    }
}
