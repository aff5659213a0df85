/*
 * Code-behind for the ribbon bar, an OfficeRadRibbonView subclass whose constructor only loads its
 * XAML content, so its behaviour comes from markup and the base class.
 */
using OfficeSuite.Organizer.Wpf.Contracts.Enums;
using OfficeSuite.Organizer.Wpf.Contracts.Themes;
using MiraLor.Controls.Ribbon;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace OfficeSuite.Organizer.App.Views.Ribbon
{
    /// <summary>
    /// Interaction logic for RibbonBarView.xaml
    /// </summary>
    public partial class RibbonBarView : OfficeRadRibbonView
    {
        public RibbonBarView()
        {
            InitializeComponent();
        }
    }
}
