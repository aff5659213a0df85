using System;
using System.Collections;
using MiraLor.Controls.FileMenuWindow.Common;
using MiraLor.Controls.FileMenuWindow.Common.ViewModels;

namespace MiraLor.Controls.FileMenuWindow.Open.Comparers
{
    /// <summary>
    /// Orders file-menu entries: folders before files, then by name (case ignored).
    /// </summary>
    public class FileInfoNameAscendingComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            var a = (FileInfoViewModel)x;
            var b = (FileInfoViewModel)y;
            int byKind = b.IsDirectory.CompareTo(a.IsDirectory);
            return byKind != 0 ? byKind : StringComparer.CurrentCultureIgnoreCase.Compare(a.Name, b.Name);
        }
    }

    /// <summary>Folders before files, then oldest change first.</summary>
    public class FileInfoDateModifiedAscendingComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            var a = (FileInfoViewModel)x;
            var b = (FileInfoViewModel)y;
            int byKind = b.IsDirectory.CompareTo(a.IsDirectory);
            return byKind != 0 ? byKind : a.DateModified.CompareTo(b.DateModified);
        }
    }

    /// <summary>Folders before files, then the earliest share first; entries never shared last.</summary>
    public class FileInfoDateSharedAscendingComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            var a = (FileInfoViewModel)x;
            var b = (FileInfoViewModel)y;
            int byKind = b.IsDirectory.CompareTo(a.IsDirectory);
            return byKind != 0 ? byKind : (a.DateSharedWithMe ?? DateTime.MaxValue).CompareTo(b.DateSharedWithMe ?? DateTime.MaxValue);
        }
    }

    /// <summary>The inner comparer's order turned around.</summary>
    public class ReverseComparer(IComparer comparer) : IComparer
    {
        public int Compare(object x, object y) => comparer.Compare(y, x);
    }

    /// <summary>
    /// Holds the four orders of a file list. Choosing the current kind again flips its direction;
    /// choosing the other kind starts it ascending.
    /// </summary>
    public class ComparerSwitcher(IComparer nameAscending, IComparer nameDescending, IComparer dateAscending, IComparer dateDescending)
    {
        public FilesSortType SelectedSortType { get; private set; } = FilesSortType.SortByNameAsc;

        public IComparer SwitchToSortByNameComparer()
        {
            SelectedSortType = SelectedSortType == FilesSortType.SortByNameAsc ? FilesSortType.SortBytNameDesc : FilesSortType.SortByNameAsc;
            return Current;
        }

        public IComparer SwitchToSortByDateModifiedComparer()
        {
            SelectedSortType = SelectedSortType == FilesSortType.SortByDateModifiedAsc ? FilesSortType.SortByDateModifiedDesc : FilesSortType.SortByDateModifiedAsc;
            return Current;
        }

        private IComparer Current => SelectedSortType switch
        {
            FilesSortType.SortBytNameDesc => nameDescending,
            FilesSortType.SortByDateModifiedAsc => dateAscending,
            FilesSortType.SortByDateModifiedDesc => dateDescending,
            _ => nameAscending,
        };
    }
}
