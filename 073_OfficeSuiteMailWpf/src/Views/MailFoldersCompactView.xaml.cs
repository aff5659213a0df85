/*
 * Code-behind for a compact mail-folders view whose constructor only loads its XAML through
 * InitializeComponent.
 */
using System.Windows.Controls;
using OfficeSuite.Organizer.Wpf.Controls;

namespace OfficeSuite.Mail.Wpf.Views
{
    /// <summary>
    /// Interaction logic for MailFoldersCompactView.xaml
    /// </summary>
    public partial class MailFoldersCompactView : UserControlBase
    {
        public MailFoldersCompactView()
        {
            InitializeComponent();
        }
    }
}
