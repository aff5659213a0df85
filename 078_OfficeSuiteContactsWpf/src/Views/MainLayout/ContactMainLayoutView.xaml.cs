using System.Windows;
using System.Windows.Controls;
using CommonServiceLocator;
namespace OfficeSuite.Contacts.Wpf.Views.MainLayout
{
    /// <summary>
    /// Interaction logic for ContactMainLayoutView.xaml
    /// </summary>
    public partial class ContactMainLayoutView : UserControl
    {
        /// <summary>
        /// Main contact layout; all structure is defined in its XAML.
        /// </summary>
        public ContactMainLayoutView()
        {
            InitializeComponent();
        }
    }
}
