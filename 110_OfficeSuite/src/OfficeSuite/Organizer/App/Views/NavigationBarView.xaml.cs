/*
 * Code-behind for the navigation bar; the constructor only loads the content defined in XAML.
 */
using System.Windows;
using System.Windows.Controls;

using OfficeSuite.Organizer.Wpf.Controls;

namespace OfficeSuite.Organizer.App.Views
{
    /// <summary>
    /// Interaction logic for NavigationBarView.xaml
    /// </summary>
    public partial class NavigationBarView : UserControlBase
    {
        public NavigationBarView()
        {
            this.InitializeComponent();
        }
    }
}
