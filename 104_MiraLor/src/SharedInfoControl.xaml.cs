/*
 * Code-behind for the shared info control; its only logic is loading the XAML-declared content
 * when it is created.
 */
using QuareFen.Framework.Wpf.DialogService;
using MiraLor.ViewModels;
using System.Windows;
using System.Windows.Controls;
using MiraLor;

namespace MiraLor
{
    /// <summary>
    /// Interaction logic for SharedInfoControl.xaml
    /// </summary>
    public partial class SharedInfoControl : System.Windows.Controls.UserControl
    {
        public SharedInfoControl()
        {
            // Named elements from the markup are available only after this call.
            InitializeComponent();
        }
    }
}
