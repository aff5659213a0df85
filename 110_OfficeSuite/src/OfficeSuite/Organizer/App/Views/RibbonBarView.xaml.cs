/*
 * Code-behind for the ribbon bar view, a Telerik RadRibbonView whose constructor only loads its
 * XAML.
 */
using System.Windows;
using Telerik.Windows.Controls;

namespace OfficeSuite.Organizer.App.Views
{
    /// <summary>
    /// Interaction logic for RibbonBarView.xaml
    /// </summary>
    public partial class RibbonBarView : RadRibbonView
    {
        public RibbonBarView()
        {
            InitializeComponent();
        }
    }
}
