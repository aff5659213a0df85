/*
 * Exposes sheet tabs as an observable collection, so bound views see additions and removals, with
 * an int SelectedSheet.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using static QuareFen.Diagnostics.DebugHelper;

namespace Spreadsheet.ViewModels
{
    public interface ISheetsViewModel : INotifyPropertyChanged
    {
        ObservableCollection<SheetTabItem> SheetNames { get; }
        int SelectedSheet { get; set; }
    }
}
