/*
 * Edits a conditional-format Format object through font, border, fill and number-format pages. The
 * data constructor makes sure Borders exists, gives the object a new Alignment, and binds each
 * page to a view model over that same object. On OK, an unaccepted number format keeps the dialog
 * open. Otherwise only the pages that report changes write their results back into data before
 * DialogResult is set.
 */
using System.Windows;
using System.Windows.Controls;
using Spreadsheet;
using Spreadsheet.Controls;

namespace Spreadsheet.Dialogs
{
    /// <summary>
    /// Interaction logic for ConditionalFormatCellsdialog.xaml
    /// </summary>
    public partial class ConditionalFormatCellsdialog : QuareFen.Wpf.Dialogs.DialogWindow2
    {
        #region members

        private ExcelLibInterop.Format data = null;

        #endregion members

        #region constructors

        public ConditionalFormatCellsdialog()
        {
            InitializeComponent();
        }

        public ConditionalFormatCellsdialog(ExcelLibInterop.Format data)
        {
            InitializeComponent();

            this.data = data;
            if (this.data.Borders == null)
            {
                this.data.Borders = new ExcelLibInterop.Borders();
            }
            // Alignment is replaced unconditionally, unlike Borders, which is only created when
            // null.
            data.Alignment = new ExcelLibInterop.Alignment();
            FontFormatDialog.DataContext = new ViewModels.Dialogs.FontControlViewModel(data, true);
            BorderFormatDialog.DataContext = new ViewModels.Dialogs.BordersPageViewModel(data, true);
            FillFormatDialog.DataContext = new ViewModels.Dialogs.FillPageViewModel(data, true);

            // The number-format page is prepared before any existing format is assigned to it.
            NumberFormatDialog.InitModal();
            if (data.NumberFormat != null)
            {
                NumberFormatDialog.NumberFormat = data.NumberFormat;
            }
        }

        #endregion constructors

        #region events

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            // validate number format

            if (!NumberFormatDialog.ConfirmFormatAccepted())
            {
                // Marking the event handled and returning leaves data unchanged and the dialog
                // open.
                e.Handled = true;
                return;
            }


            ViewModels.Dialogs.FontControlViewModel font_ctrl = FontFormatDialog.DataContext as ViewModels.Dialogs.FontControlViewModel;
            // Values are copied only from modified pages, so untouched pages leave data's existing
            // values in place.
            if (font_ctrl.IsModified)
                data.Font = font_ctrl.Result;

            if (NumberFormatDialog.IsModified)
            {
                data.NumberFormat = NumberFormatDialog.NumberFormat;
            }

            ViewModels.Dialogs.BordersPageViewModel borders_ctrl = BorderFormatDialog.DataContext as ViewModels.Dialogs.BordersPageViewModel;
            if (borders_ctrl.IsModified)
                data.Borders = borders_ctrl.OutsideBorders;

            ViewModels.Dialogs.FillPageViewModel fill_ctrl = FillFormatDialog.DataContext as ViewModels.Dialogs.FillPageViewModel;
            // Fill also needs a non-null result before it replaces Pattern.
            if (fill_ctrl.IsModified && fill_ctrl.Result != null)
                data.Pattern = fill_ctrl.Result;

            // Setting DialogResult closes a modally shown dialog with a true result.
            this.DialogResult = true;
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        #endregion events
    }
}
