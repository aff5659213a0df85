using System.Windows.Controls;

namespace OfficeSuite.Organizer.App.Views.FileMenu
{
    /// <summary>
    /// Interaction logic for AccountItemView.xaml
    /// </summary>
    public partial class AccountItemView : UserControl
    {
        /// <summary>
        /// The view's layout is defined entirely in its XAML.
        /// </summary>
        public AccountItemView()
        {
            InitializeComponent();
        }
    }
}
