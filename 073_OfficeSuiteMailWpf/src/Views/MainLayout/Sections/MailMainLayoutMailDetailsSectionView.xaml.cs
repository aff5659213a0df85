using System.Windows;
using OfficeSuite.Organizer.Wpf.Controls;

namespace OfficeSuite.Mail.Wpf.Views.MainLayout.Sections
{
    /// <summary>
    /// Interaction logic for MailMainLayoutMailDetailsSectionView.xaml
    /// </summary>
    public partial class MailMainLayoutMailDetailsSectionView : UserControlBase
    {
        /// <summary>
        /// Shows the message's header above its details.
        /// </summary>
        public MailMainLayoutMailDetailsSectionView()
        {
            InitializeComponent();
        }
    }
}
