/*
 * Code-behind for the compact navigation bar view, which only loads the XAML-defined content
 * through InitializeComponent.
 */
using OfficeSuite.Organizer.Wpf.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace OfficeSuite.Organizer.App.Views
{
    /// <summary>
    /// Interaction logic for CompactNavigationBarView.xaml
    /// </summary>
    public partial class CompactNavigationBarView
    {
        public CompactNavigationBarView()
        {
            InitializeComponent();
        }
    }
}
