/*
 * Code-behind for a TileWindow dialog that implements IDialogWindow; its constructor only loads
 * the content defined in XAML.
 */
using System.Windows;
using System.Windows.Controls;
using QuareFen.Framework.Wpf.DialogService;

namespace MiraLor.Dialogs.Views
{
    /// <summary>
    /// Interaction logic for DownloadTelreZoWindow.xaml
    /// </summary>
    public partial class DownloadTelreZoWindow : TileWindow, IDialogWindow
    {
        public DownloadTelreZoWindow()
        {
            InitializeComponent();
        }
    }
}
