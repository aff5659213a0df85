/*
 * Takes the string form of any value and returns its last path segment, or null for null input.
 */
namespace SynchronizerApp.ValueConverters
{
    using System;
    using System.Globalization;
    using System.IO;
    using MiraLor.Utils.ValueConverters;

    public class FullPathToFileNameConverter : BaseValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string path = value == null ? null : value.ToString();

            if (path != null)
            {
                // Example: C:\Docs\a.txt gives a.txt, while a path ending in a separator gives an
                // empty string.
                return Path.GetFileName(path);
            }

            return null;
        }
    }
}
