/*
 * Code-behind for the EULA dialog: it loads its XAML and declares itself an IDialogWindow for the
 * dialog service.
 */
using MiraLor;
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Localization;
using SynchronizerApp;

using System.Windows;
using System.Windows.Controls;

namespace SynchronizerApp.Views
{
    public partial class SynchronizerEulaDialog : TileWindow, IDialogWindow
    {
        public SynchronizerEulaDialog()
        {
            InitializeComponent();
        }
    }
}
