/*
 * Creates its own direction view model and sets it as the DataContext before InitializeComponent,
 * so the XAML bindings resolve against it from the start.
 */
using System.Windows.Controls;
using Spreadsheet.ViewModels;

namespace Spreadsheet.Controls
{
    /// <summary>
    /// Interaction logic for FileMenuSettingsDirectionControl.xaml
    /// </summary>
    public partial class FileMenuSettingsDirectionControl : UserControl
    {
        private FileMenuSettingsDirectionViewModel _directionViewModel;
        public FileMenuSettingsDirectionControl()
        {
            _directionViewModel = new FileMenuSettingsDirectionViewModel();
            DataContext = _directionViewModel;
            InitializeComponent();
        }
    }
}
