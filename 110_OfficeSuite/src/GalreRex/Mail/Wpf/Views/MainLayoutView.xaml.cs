using MiraLor.Banderols.UI;
using GalreRex.Mail.Wpf.Controls;
using GalreRex.Mail.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Events;
using GalreRex.Framework.Wpf;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace GalreRex.Mail.Wpf.Views
{
    /// <summary>
    /// Interaction logic for MainLayoutView.xaml
    /// </summary>
    public partial class MainLayoutView
    {
        public MainLayoutView()
        {
            InitializeComponent();

            //Subscribe to routed FolderFocusShift event
            AddHandler(MailFoldersTreeView.FolderFocusShiftEvent, new RoutedEventHandler(OnFolderFocusShift));
        }
        /// <summary>
        /// Moves the keyboard focus to the list of emails.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="routedEventArgs">The <see cref="RoutedEventArgs"/> for the event</param>
        private void OnFolderFocusShift(object sender, RoutedEventArgs routedEventArgs)
        {
            //force a delay, because the context menu closing may shift focus briefly
            Dispatcher.InvokeAsync(() =>
            {
                //Set focus to inner mail messages list view within email messages list view control...
                ListView listView = ((ContentControl) mailListViewContentControl).FindChild<ListView>("mailMessages");
                // Null when the list view is not loaded yet, in which case focus stays where it
                // is.
                listView?.Focus();

                //...and, if requested, move it on to the selected email
                if (routedEventArgs is FolderFocusShiftEventArgs folderArgs && folderArgs.ForceFocusSelected)
                {
                    //If forcing focus to the mail message viewer then set focus to selected email in mail messages list view control.
                    EmailListView emailListView = ((ContentControl) mailListViewContentControl).FindChild<EmailListView>("MailMessagesListView");
                    emailListView?.FocusSelectedItem(true);
                }
            });
        }

        public IMainLayoutManager MainLayoutManager { get; set; }
    }
}
