/*
 * Turns a file-list drop event's arguments into the dropped files, or Binding.DoNothing when the
 * arguments are null.
 */
using System.Windows.Data;
using GalreRex.Mail.Cef;

namespace GalreRex.Mail.Wpf.Converters
{
    public class FileListDroppedConverter : EventArgsConverterBase<FileListDroppedEventArgs>
    {
        protected override object Convert(FileListDroppedEventArgs value, object parameter)
        {
            return value != null ? (object)value.DroppedFiles : Binding.DoNothing;
        }
    }
}
