using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using ExcelLibInterop;
using OfficeSuite.Localization.Resources;

namespace Spreadsheet.ViewModels.SideBars
{
    /// <summary>
    /// The format-table sidebar's model: the name, range and style of the table under the active cell, read from and
    /// written to the engine; ViewModelsFactory hands out the one instance.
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

        private ObservableCollection<TableStyleItemDescription> _tableStyles;

        /// <summary>
        /// The built-in table styles, grouped light (none, 1 to 21), medium (1 to 28) and dark (1 to 11), each previewed
        /// with the properties of the table that the side bar first opened on; made when the list first shows.
        /// </summary>
        public ObservableCollection<TableStyleItemDescription> TableStyles
        {
            get
            {
                if (_tableStyles == null)
                {
                    var props = ExcelLib.GetActiveTableProperties();
                    var styles = new ObservableCollection<TableStyleItemDescription>();
                    for (int i = 0; i < 22; ++i)
                        styles.Add(new TableStyleItemDescription(OfficeStrings.Label_LightTableStyles, 0, "TableStyleLight{0}", i, props));
                    for (int i = 0; i < 28; ++i)
                        styles.Add(new TableStyleItemDescription(OfficeStrings.Label_MediumTableStyles, 1, "TableStyleMedium{0}", i, props));
                    for (int i = 0; i < 11; ++i)
                        styles.Add(new TableStyleItemDescription(OfficeStrings.Label_DarkTableStyles, 2, "TableStyleDark{0}", i, props));
                    CollectionViewSource.GetDefaultView(styles).GroupDescriptions.Add(new PropertyGroupDescription(nameof(TableStyleItemDescription.Group)));
                    _tableStyles = styles;
                }
                return _tableStyles;
            }
        }

        /// <summary>The active table's style in the list, read from the engine; picking one sets it on the table.</summary>
        public TableStyleItemDescription SelectedStyle
        {
            get
            {
                using (var props = ExcelLib.GetActiveTableProperties())
                {
                    return props == null ? null : TableStyles.FirstOrDefault(s => s.InternalName == (props.StyleName ?? ""));
                }
            }
            set
            {
                using (var props = ExcelLib.GetActiveTableProperties())
                {
                    if (value != null && props != null && props.StyleName != value.InternalName)
                    {
                        props.StyleName = value.InternalName;
                        ExcelLib.SetActiveTableProperties(props);
                        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedStyle)));
                    }
                }
            }
        }
    }
}
