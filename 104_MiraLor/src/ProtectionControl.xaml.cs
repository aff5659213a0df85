/*
 * Code-behind for the protection settings control; construction only loads its XAML-defined
 * content, with no further logic here.
 */
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Wpf.Dialogs;
using MiraLor.Controls;
using MiraLor.ViewModels;
using Prism.Events;
using System.Windows;
using System.Windows.Controls;
using MiraLor;
using OfficeSuite;

namespace MiraLor
{
    /// <summary>
    /// Interaction logic for ProtectionControl.xaml
    /// </summary>
    public partial class ProtectionControl : System.Windows.Controls.UserControl
    {

        public ProtectionControl()
        {
            // Named XAML elements become usable only after this call completes.
            this.InitializeComponent();
        }
    }
}
