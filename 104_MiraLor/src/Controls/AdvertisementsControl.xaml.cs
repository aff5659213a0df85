/*
 * Code-behind for a user control whose only logic is loading its XAML-defined content through
 * InitializeComponent.
 */
namespace MiraLor.Controls;

#region Using

using System.Windows;
using System.Windows.Controls;
using OfficeSuite;
using System.Windows.Automation;
using FrameworkElement = System.Windows.FrameworkElement;

#endregion //using

public partial class AdvertisementsControl : UserControl
{
        public AdvertisementsControl()
        {
            InitializeComponent();
        }
}
