/*
 * Turns a path into the name of its containing folder, or null for null input or a path the
 * framework rejects.
 */
namespace SynchronizerApp.ValueConverters
{
    using System;
    using System.Globalization;
    using System.IO;
    using MiraLor.Utils.ValueConverters;

    public class FilePathToLastFolderNameConverter : BaseValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string path = value == null ? null : value.ToString();

            if (path != null)
            {
                try
                {
                    // Example: C:\Docs\Work\a.txt gives C:\Docs\Work, then Work. For a root path
                    // the directory is null, so the result is null.
                    return Path.GetFileName(Path.GetDirectoryName(path));
                }
                catch
                {
                    // do nothing
                }
            }

            return null;
        }
    }
}
