/*
 * Turns a FileListDropped event's arguments into its DroppedFiles. A null argument yields
 * Binding.DoNothing, leaving the binding target unchanged.
 */
namespace OfficeSuite.Mail.Wpf.Converters;

using System.Windows.Data;
using OfficeSuite.Mail.Cef;
using OfficeSuite.Organizer.Wpf.Converters;

public class FileListDroppedConverter : EventArgsConverterBase<FileListDroppedEventArgs>
{
    protected override object Convert(FileListDroppedEventArgs value, object parameter)
    {
        var eventArgs = value;
        if (eventArgs != null)
        {
            return eventArgs.DroppedFiles;
        }
        return Binding.DoNothing;
    }
}
