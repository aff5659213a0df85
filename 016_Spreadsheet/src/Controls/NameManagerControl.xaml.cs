/*
 * Code-behind for a name-manager view. It exposes four bindable column widths and turns a
 * double-click in its list into the EditName command. Each width setter raises PropertyChanged so
 * that XAML bindings pick up the new value.
 */
using ExcelApp;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Spreadsheet.Controls
{
    /// <summary>
    /// Interaction logic for NameManagerControl.xaml
    /// </summary>
    public partial class NameManagerControl : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public NameManagerControl()
        {
            InitializeComponent();
            // Hooked after InitializeComponent because lv is created by the XAML load.
            lv.MouseDoubleClick += Lv_MouseDoubleClick;
        }
        private double _commentWidth = 96;
        private double _sheetWidth = 111;
        private double _nameWidth = 111;
        private double _rangeWidth = 168;
        public double SheetColumnWidth {
            get => _sheetWidth;
            // Widths of 10 or less are dropped with no change event, so the stored width stays
            // above 10. The same rule holds for all four width properties.
            set { if (value > 10) { _sheetWidth = value; RaisePropertyChanged("SheetColumnWidth"); } }
        }
        public double RangeColumnWidth {
            get => _rangeWidth;
            set { if (value > 10) { _rangeWidth = value; RaisePropertyChanged("RangeColumnWidth"); } }
        }
        public double NameColumnWidth {
            get => _nameWidth;
            set { if (value > 10) { _nameWidth = value; RaisePropertyChanged("NameColumnWidth"); } }
        }
        public double CommentColumnWidth {
            get => _commentWidth;
            set { if (value > 10) { _commentWidth = value; RaisePropertyChanged("CommentColumnWidth"); } }
        }
        private void RaisePropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        /// <summary>
        /// Passes the list view itself as the first argument of Execute and null as the second.
        /// </summary>
        private void Lv_MouseDoubleClick(object sender, MouseButtonEventArgs e) => ExcelCommands.EditName.Execute(sender, null);
    }
}
