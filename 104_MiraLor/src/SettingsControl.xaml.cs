/*
 * Code-behind for the settings control; constructing it only loads the content defined in its
 * XAML.
 */
using MiraLor.Controls;
using MiraLor.ViewModels;
using System.Windows;
using System.Windows.Controls;
using MiraLor;
using OfficeSuite;

namespace MiraLor
{
    /// <summary>
    /// Interaction logic for SettingsControl.xaml
    /// </summary>
    public partial class SettingsControl : System.Windows.Controls.UserControl
    {
        public SettingsControl()
        {
            // Parses the XAML and sets up named elements before anything else uses them.
            InitializeComponent();
        }
    }
}
