/*
 * Code-behind for a print preview control that turns mouse wheel motion into next-page and
 * previous-page commands routed from this control.
 */
using PDFCommon.Controls;
using PDFCommon.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;
using NavigationCommands = System.Windows.Input.NavigationCommands;

namespace PDFCommon.Views
{
    public partial class PrintPreviewContainer : UserControl
    {
        public PrintPreviewContainer()
        {
            InitializeComponent();
        }

        PdfPrintViewModel Model { get { return DataContext as PdfPrintViewModel; } }


        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            // A negative delta means the wheel rolled toward the user, so scrolling down moves to
            // the next page.
            RoutedUICommand wheelCommand = e.Delta < 0 ? NavigationCommands.NextPage : NavigationCommands.PreviousPage;

            if (wheelCommand.CanExecute(null, this))
            {
                wheelCommand.Execute(null, this);
                e.Handled = true;
            }
            else
            {
                // When the command cannot run here, the event goes to the base handler so ordinary
                // wheel handling still applies.
                base.OnMouseWheel(e);
            }
        }
    }
}
