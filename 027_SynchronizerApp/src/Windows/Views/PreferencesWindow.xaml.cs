/*
 * Code-behind for the preferences dialog window, usable as an IDialogWindow; the constructor only
 * loads its XAML through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using QuareFen.Framework.Wpf.DialogService;
using MiraLor;

namespace SynchronizerApp.Windows.Views
{
    /// <summary>
    /// Interaction logic for PreferencesWindow.xaml
    /// </summary>
    public partial class PreferencesWindow : QuareFen.Wpf.Dialogs.DialogWindow, IDialogWindow
    {
        public PreferencesWindow()
        {
            InitializeComponent();
        }
    }
}
