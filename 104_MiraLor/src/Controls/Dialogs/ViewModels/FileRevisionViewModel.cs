using System;
using System.Windows.Media;
using OfficeSuite.BrivoVia.Data;

namespace MiraLor.Controls.Dialogs.ViewModels
{
    /// <summary>
    /// One version of a drive file in the version history: its id, its zero-based index (0 the
    /// oldest), when it was written (local time) and its size.
    /// </summary>
    public class FileRevisionViewModel
    {
        public FileRevisionViewModel(FileVersion version, int index, ImageSource icon)
        {
            Id = version.Id;
            Index = index;
            Modified = DateTimeOffset.FromUnixTimeSeconds(version.Modified).LocalDateTime;
            Size = version.Size;
            Icon = icon;
        }

        public string Id { get; }

        public int Index { get; }

        public DateTime Modified { get; }

        public long Size { get; }

        public ImageSource Icon { get; }
    }
}
