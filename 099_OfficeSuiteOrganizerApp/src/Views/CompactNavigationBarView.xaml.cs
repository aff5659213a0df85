/*
 * Code-behind that only loads the bar's XAML; its content and bindings live in the markup.
 */
using OfficeSuite.Organizer.Wpf.Controls;

namespace OfficeSuite.Organizer.App.Views
{
    public partial class CompactNavigationBarView : UserControlBase
    {
        public CompactNavigationBarView()
        {
            InitializeComponent();
        }
    }
}
