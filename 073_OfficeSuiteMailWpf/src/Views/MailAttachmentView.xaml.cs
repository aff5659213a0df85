using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace OfficeSuite.Mail.Wpf.Views
{
    /// <summary>
    /// Interaction logic for MailAttachmentView.xaml
    /// </summary>
    public partial class MailAttachmentView : UserControl
    {
        public MailAttachmentView()
        {
            InitializeComponent();

            // Fix all issues with single finger touch becoming a right-click and opening up the attachment view's context menu
            TouchDown += MailAttachmentView_TouchDown;
        }

        /// <summary>
        /// Closes the attachment context menu on every touch down. TryFindResource searches this
        /// view and its ancestors; if the resource is missing, nothing happens.
        /// </summary>
        /// <summary>
        /// The menu's commands depend on the attachments selected, so their state is refreshed as it
        /// opens.
        /// </summary>
        private void AttachmentsViewContextMenu_OnOpened(object sender, RoutedEventArgs e)
        {
            (DataContext as ViewModels.IAttachmentEvents)?.RaiseAttachmentRelatedEvents();
        }

        private void MailAttachmentView_TouchDown(object sender, TouchEventArgs e)
        {
            ContextMenu menu = TryFindResource("attachmentsViewContextMenu") as ContextMenu;
            if (menu != null)
            {
                menu.IsOpen = false;
            }
        }
    }
}
