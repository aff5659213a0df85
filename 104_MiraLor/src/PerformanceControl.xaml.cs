/*
 * Code-behind for the performance settings control; its only logic is loading the XAML-defined
 * content during construction.
 */
using QuareFen.Framework.Wpf.DialogService;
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
    /// Interaction logic for PerformanceControl.xaml
    /// </summary>
    public partial class PerformanceControl : System.Windows.Controls.UserControl
    {
        public PerformanceControl()
        {
            // Creates the content declared in XAML, so named parts exist after construction.
            this.InitializeComponent();
        }
    }
}
