using System;
using System.Globalization;
using System.Windows.Data;

namespace MiraLor
{
    /// <summary>
    /// Converts a file name to the icon of its file type.
    /// </summary>
    public class FileNameToImageConverter : Utils.ValueConverters.BaseValueConverter
    {
        /// <summary>
        /// The size of the icon that will be loaded.
        /// </summary>
        public int IconSize { get; set; } = 32;

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string fileName = value?.ToString();
            // Null or empty names return DoNothing so the target keeps its current image instead
            // of being cleared.
            if (!string.IsNullOrEmpty(fileName))
            {
                // The default file type icon name is tried first and the application icon name is
                // the fallback when it is null.
                return CommonDpiAwareImageTools.LoadSizedIcon(fileName, EldaNix.DefaultFileTypeIconName ?? EldaNix.ApplicationIconName, IconSize);
            }
            return Binding.DoNothing;
        }
    }
}
