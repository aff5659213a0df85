/*
 * Code-behind for the general preferences panel; its only logic is loading the control's XAML
 * content when it is constructed.
 */
using MiraLor.Controls;
using Prism.Events;
using System.Windows;
using System.Windows.Controls;
using MiraLor;
using OfficeSuite;

namespace MiraLor
{
    /// <summary>
    /// Interaction logic for GeneralPreferencesControl.xaml
    /// </summary>
    public partial class GeneralPreferencesControl : System.Windows.Controls.UserControl
    {
        public GeneralPreferencesControl()
        {
            // Builds the visual tree from the XAML markup; named elements cannot be used before
            // this call.
            InitializeComponent();
        }
    }
}
