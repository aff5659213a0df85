/*
 * Passes the chosen WPF page ranges to the page-size dialog. The caller's list object itself is
 * kept, so any later changes to it show through.
 */
using QuareFen.Framework.Wpf.DialogService;
using System.Collections.Generic;
using System.Windows.Controls;

namespace PDFEditorApp.Dialogs.Parameters
{
    public class SetPageSizeDialogParameters : IDialogParameters
    {
        public SetPageSizeDialogParameters(List<PageRange> selectedPages)
        {
            SelectedPages = selectedPages;
        }

        public List<PageRange> SelectedPages { get; }
    }
}
