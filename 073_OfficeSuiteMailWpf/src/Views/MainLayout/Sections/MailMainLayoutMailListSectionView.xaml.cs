/*
 * Code-behind for the mail list section of the main layout, which only loads its XAML-defined
 * content.
 */
using System.Windows;
using OfficeSuite.Organizer.Wpf.Controls;

namespace OfficeSuite.Mail.Wpf.Views.MainLayout.Sections
{
    /// <summary>
    /// Interaction logic for MailMainLayoutMailListSectionView.xaml
    /// </summary>
    public partial class MailMainLayoutMailListSectionView : UserControlBase
    {
        public MailMainLayoutMailListSectionView()
        {
            InitializeComponent();
        }
    }
}
