using System.ComponentModel;
using ExcelLibInterop;

namespace Spreadsheet.ViewModels.SideBars
{
    /// <summary>
    /// The format-table sidebar's model: the name and range of the table under the active cell, read from and written to
    /// the engine; ViewModelsFactory hands out the one instance.
    /// </summary>
    public class FormatTableSideBarViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The text typed in the sidebar's name box, staged until the box loses focus and it becomes the Name.</summary>
        public string CurrentlyModifiedName { get; set; }

        /// <summary>The table's name; a name that the engine refuses leaves the old one, which the box reads back.</summary>
        public string Name
        {
            get => ExcelLib.GetActiveTableName();
            set
            {
                ExcelLib.RenameActiveTable(value);
                CurrentlyModifiedName = Name;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Name)));
            }
        }

        /// <summary>The table's range; a range that the engine refuses leaves the old one, which the box reads back.</summary>
        public string Range
        {
            get => ExcelLib.GetActiveTableRange();
            set
            {
                ExcelLib.ResizeActiveTable(value);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Range)));
            }
        }
    }
}
