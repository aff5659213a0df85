/*
 * Code-behind for the status bar; it only loads its XAML content.
 */
using OfficeSuite.Organizer.Wpf.Controls;

namespace OfficeSuite.Organizer.App.Views
{
    /// <summary>
    /// Interaction logic for StatusBarView.xaml
    /// </summary>
    public partial class StatusBarView : UserControlBase
    {
        public StatusBarView()
        {
            this.InitializeComponent();
        }
    }
}
