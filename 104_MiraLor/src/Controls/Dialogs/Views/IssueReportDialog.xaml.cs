/*
 * Code-behind for the issue report dialog window, which also implements IDialogWindow;
 * construction just loads its XAML markup.
 */
using System.Windows;
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Wpf.Dialogs;

namespace MiraLor.Controls.Dialogs.Views
{
    public partial class IssueReportDialog : QuareFen.Wpf.Dialogs.DialogWindow2, IDialogWindow
    {
        public IssueReportDialog()
        {
            InitializeComponent();
        }
    }
}
