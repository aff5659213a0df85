/*
 * Code-behind for the selective sync window: it loads its XAML and is exposed to the dialog
 * service as an IDialogWindow.
 */
using QuareFen.Wpf.Dialogs;
using System.Windows.Controls;
using System.Windows.Markup;
using QuareFen.Framework.Wpf.DialogService;
using System.Windows;

#nullable enable

namespace SynchronizerApp.Views
{
    public partial class SelectiveSyncWindow : DialogWindow2, IDialogWindow
    {
        public SelectiveSyncWindow()
        {
            InitializeComponent();
        }
    }
}
