/*
 * The flatten dialog only loads its XAML here, and it also implements the framework's
 * IDialogWindow interface.
 */
using System.Windows;
using System.Windows.Controls;
using QuareFen.Wpf.Dialogs;

namespace PDFCommon.Dialogs
{
    /// <summary>
    /// Interaction logic for FlattenDialog.xaml.
    /// </summary>
    public partial class FlattenDialog : DialogWindow, QuareFen.Framework.Wpf.DialogService.IDialogWindow
    {
        public FlattenDialog()
        {
            InitializeComponent();
        }
    }
}
