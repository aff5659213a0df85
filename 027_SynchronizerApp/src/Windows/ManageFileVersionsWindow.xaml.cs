/*
 * Code-behind for a tile window that can be used as an IDialogWindow; the constructor only loads
 * its XAML through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using QuareFen.Framework.Wpf.DialogService;
using MiraLor;

namespace SynchronizerApp.Windows
{
    /// <summary>
	/// Interaction logic for ManageFileVersionsWindow.xaml
	/// </summary>
	public partial class ManageFileVersionsWindow : TileWindow, IDialogWindow
    {
        public ManageFileVersionsWindow()
        {
            InitializeComponent();
        }
    }
}
