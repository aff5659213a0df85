/*
 * Code-behind for the release notes dialog: it loads its XAML and implements IDialogWindow for the
 * dialog service.
 */
using MiraLor;
using QuareFen.Framework.Wpf.DialogService;
using SynchronizerApp;

using System.Windows;
using System.Windows.Controls;

namespace SynchronizerApp.Views
{
    public partial class SynchronizerReleaseNotesDialog : TileWindow, IDialogWindow
    {
        public SynchronizerReleaseNotesDialog()
        {
            InitializeComponent();
        }
    }
}
