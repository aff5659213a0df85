/*
 * Code-behind for the sync issues window: it loads its XAML and implements the dialog service's
 * IDialogWindow.
 */
using MiraLor;

using System.Windows.Controls;
using System.Windows.Markup;

using QuareFen.Framework.Wpf.DialogService;

using System.Windows;

namespace SynchronizerApp.Views
{
    public partial class SyncIssuesWindow : TileWindow, QuareFen.Framework.Wpf.DialogService.IDialogWindow
    {
        public SyncIssuesWindow()
        {
            InitializeComponent();
        }
    }
}
