/*
 * Code-behind for a value-field settings dialog. Once the dialog has loaded, it selects all text
 * in the FieldName box. OK closes the dialog only after the view model accepts the changes.
 */
using System.Windows;
using System.Windows.Controls;

using Spreadsheet.ViewModels.Dialogs;

using Point = System.Windows.Point;

namespace Spreadsheet.Dialogs
{
    /// <summary>
    /// Interaction logic for PivotValueFieldSettingsDialog.xaml
    /// </summary>
    public partial class PivotValueFieldSettingsDialog
    {
        public PivotValueFieldSettingsDialog()
        {
            InitializeComponent();

            Loaded += PivotValueFieldSettingsDialog_Loaded;
        }

        private void PivotValueFieldSettingsDialog_Loaded(object sender, RoutedEventArgs e)
        {
            // Deferred through the dispatcher so that selection happens after loading finishes.
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, () =>
            {
                FieldName.SelectAll();
            });
        }

        private void OkClicked(object sender, RoutedEventArgs e)
        {
            bool? validatedChanges = (DataContext as PivotValueFieldSettingsDialogViewModel)?.ValidateChanges();

            // The dialog stays open when the result is false, or null because the DataContext is
            // missing or of another type.
            if (true == validatedChanges)
            {
                DialogResult = true;
            }
        }
    }
}
