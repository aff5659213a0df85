using System.Windows;
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Wpf.Dialogs;
using QuareFen.Framework.Wpf;

namespace PDFCommon.Dialogs
{
    /// <summary>
    /// Pages to insert dialog
    /// </summary>
    public partial class InsertPagesDialog : DialogWindow
    {
        /// <summary>
        /// Create an insert pages dialog window
        /// </summary>
        public InsertPagesDialog()
        {
            // Creates the XAML content; there is no validator, so the input is not checked here.
            InitializeComponent();
        }
    }
}
