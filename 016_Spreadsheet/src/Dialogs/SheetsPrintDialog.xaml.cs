/*
 * Print dialog window built on ValidatedDialogWindowBase and IDialogWindow; its own code only
 * loads the XAML and adds no behavior.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using QuareFen.Wpf.Dialogs;
using QuareFen.Framework.Wpf.DialogService;
using MiraLor;

namespace Spreadsheet.Dialogs
{
    /// <summary>
    /// Interaction logic for SheetsPrintDialog.xaml
    /// </summary>
    public partial class SheetsPrintDialog : ValidatedDialogWindowBase, IDialogWindow
    {
        public SheetsPrintDialog()
        {
            InitializeComponent();
        }
    }
}
