/*
 * Code-behind for the MSIX uninstall prompt: it is based on the message box dialog base, loads its
 * XAML, and is marked as IDialogWindow.
 */
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Wpf.Dialogs;
using System.Windows;

using System.Windows.Controls;
using System.Windows.Markup;

namespace SynchronizerApp.Views
{
    /// <summary>
    /// Interaction logic for UninstallMsixWindow.xaml
    /// </summary>
    public partial class UninstallMsixWindow : MessageBoxDialog2Base, IDialogWindow
    {
        public UninstallMsixWindow()
        {
            InitializeComponent();
        }
    }
}
