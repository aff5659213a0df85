/*
 * Code-behind that only loads the view's XAML; behaviour comes from markup and the base class.
 */
using OfficeSuite.Organizer.Wpf.Controls;

namespace OfficeSuite.Organizer.App.Views
{
    public partial class ChangeLoginView : UserControlBase
    {
        public ChangeLoginView()
        {
            InitializeComponent();
        }
    }
}
