/*
 * Code-behind that loads the XAML of the post-setup see-plans window, marked as an IDialogWindow
 * for dialogs.
 */
using MiraLor;
using QuareFen.Framework.Wpf.DialogService;
using SynchronizerApp;
using System.Windows;
using System.Windows.Controls;

namespace SynchronizerApp.Views
{
    public partial class SeePlansAfterSetupWindow : TileWindow, IDialogWindow
    {
        public SeePlansAfterSetupWindow()
        {
            InitializeComponent();
        }
    }
}
