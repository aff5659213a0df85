/*
 * Hosts one mail composition. The window binds a compose window view model and connects the
 * composition's dialog requests to message boxes. It turns the ribbon's editor controls on when
 * the editor browser gets focus and off when focus lands elsewhere. Dropped files, dragged message
 * lists and message part lists go to the composition view model, and drag data in any other format
 * is refused. Its new-window command asks the main window's shared commands to start a new mail
 * from the sending account currently selected.
 */
using OfficeSuite.DragAndDrop.Wpf;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common.DataTransfer;
using OfficeSuite.Mail.Cef;
using OfficeSuite.Mail.Wpf.Core;
using OfficeSuite.Mail.Wpf.ViewModels;
using OfficeSuite.Mail.Wpf.Views;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Wpf.Actions;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Windows;
using Prism.Commands;
using CommonServiceLocator;
using QuareFen.Core.Contracts.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using QuareFen.Core.Contracts;
using System.Threading.Tasks;
using MiraLor.LockedFeatures;
using MiraLor.Utils.Analytics;
using QuareFen.Localization.Resources;
using QuareFen.Wpf.InteractionRequest;
using MessageBoxButton = QuareFen.Wpf.Dialogs.MessageBoxButton;

namespace OfficeSuite.Mail.Wpf.Windows
{
    /// <summary>
    /// Interaction logic for MailComposerWindow.xaml
    /// </summary>
    public partial class MailComposerWindow : OfficeSuiteAsyncClosableWindow
    {
        public MailComposerWindow(ComposeWindowViewModel dataContext)
        {
            InitializeComponent();
            DataContext = dataContext;

            // Browser focus enables the ribbon's editor controls, while input selection capture
            // and keyboard focus arriving in the window disable them.
            emailComposer.BrowserFocused += emailComposer_OnBrowserFocused;
            emailComposer.InputSelectionCaptured += EmailComposer_InputSelectionCaptured;
            mailComposerMenuBarView.ContextMenuItemOpened += MailComposerMenuBarView_ContextMenuItemOpened;

            this.CreateComposeWindowCommand = new DelegateCommand(this.OnCreateComposeWindow) { IsActive = true };

            // The composition's requests come to this window: it closes when asked, asks whether to save a changed
            // draft and whether to send without a subject, shows its notices and errors, asks with a tick box
            // whether to expand a group, and shows a free user the locked feature's dialog.
            if (dataContext?.ComposeEmailViewModel is ComposeEmailViewModel composition)
            {
                this.AttachInteraction(composition.CloseInteraction, new Organizer.Wpf.ViewModels.AccountMigration.CloseWindowAction());
                this.AttachInteraction(composition.ConfirmationSaveInteraction, new ShowSimpleMessageBoxDialogAction { MessageBoxButton = MessageBoxButton.YesNo });
                this.AttachInteraction(composition.ConfirmationSendInteraction, new ShowSimpleMessageBoxDialogAction { MessageBoxButton = MessageBoxButton.YesNo });
                this.AttachInteraction(composition.NotificationDialogInteraction, new ShowSimpleMessageBoxDialogAction());
                this.AttachInteraction(composition.ErrorDialogInteraction, new ShowSimpleMessageBoxDialogAction());
                this.AttachInteraction(composition.NotificationDialogWithCheckInteraction, new ShowCheckBoxMessageBoxDialogAction
                {
                    MessageBoxButton = MessageBoxButton.YesNo,
                    CheckBoxText = SharedStrings.DontAskAgain,
                });
                // The handler passes this window as the owner of the locked feature dialog.
                composition.ShowPremiumDialog.Raised += OnShowPremiumDialog;
            }
        }

        private void OnShowPremiumDialog(object sender, InteractionRequestedEventArgs<object> e)
        {
            // The cast throws if the request's context is not a LockedPremiumFeature; the callback
            // then runs with null once the dialog call returns.
            ServiceLocator.Current.GetInstance<ILockedFeatureDialogService>()
                .ShowLockedFeatureDialog(((Organizer.Wpf.ViewModels.LockedPremiumFeature)e.Context).FeatureId, this, TriggeredBySource.PremiumFeature);
            e.Callback(null);
        }

        public DelegateCommand CreateComposeWindowCommand { get; }

        private void MailComposerMenuBarView_ContextMenuItemOpened(object sender, MailRibbonContextMenuType menu)
        {
            // Only the link context menu triggers a refresh of the link commands' states. The
            // async work is not awaited, and the logger resolved here is passed to Forget.
            if (menu == MailRibbonContextMenuType.LinkContextMenu)
            {
                RaiseCanExecuteChangedAsync()
                    .Forget(CommonServiceLocator.ServiceLocator.Current.GetInstance<OfficeSuite.Framework.ILogger>());
            }
        }

        private async Task RaiseCanExecuteChangedAsync()
        {
            // The editor's link commands are updated and awaited first, so InsertLinkCommand
            // re-evaluates CanExecute only after that update has finished.
            await emailComposer.htmlEditor.RaiseCanExecuteLinkCommandsAsync();
            emailComposer.InsertLinkCommand.RaiseCanExecuteChanged();
        }

        private void EmailComposer_InputSelectionCaptured(object sender, RoutedEventArgs e)
        {
            this.mailComposerRibbonBarView?.DisableMailEditorControls();
        }

        private void emailComposer_OnBrowserFocused(object sender, RoutedEventArgs e)
        {
            if (this.mailComposerRibbonBarView != null)
                this.mailComposerRibbonBarView.EnableMailEditorControls();
        }

        private void MailComposerWindow_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Any keyboard focus arriving in the window disables the editor controls; the
            // browser's own focus event is what turns them back on.
            this.mailComposerRibbonBarView?.DisableMailEditorControls();
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            // After the base handling, data with none of the three accepted formats is marked as
            // no drop and handled. Accepted formats keep whatever Effects the base left.
            base.OnDragOver(e);

            bool fileDrop = e.Data.GetDataPresent(DataFormats.FileDrop);
            bool messagesDrag = e.Data.GetDataPresent(OrganizerDataFormats.MailMessageListData.Name);
            bool messagePartDrag = e.Data.GetDataPresent(OrganizerDataFormats.MailMessagePartListData.Name);
            if (!fileDrop && !messagesDrag && !messagePartDrag)
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
            }
        }

        protected override void OnDrop(DragEventArgs e)
        {
            base.OnDrop(e);

            // Formats are tested in order, file drop first, so data carrying several formats is
            // handled only as the first one that matches.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // Only a non-empty string array of paths is passed on; an empty file drop stays
                // unhandled.
                if (e.Data.GetData(DataFormats.FileDrop) is string[] files && files.Any())
                {
                    (emailComposer?.DataContext as ComposeEmailViewModel)?.OnFileListDropped(files);
                    e.Handled = true;
                }
            }
            else if (e.Data.GetDataPresent(OrganizerDataFormats.MailMessageListData.Name))
            {
                MailItemsInfo data = e.Data.GetData<MailItemsInfo>(OrganizerDataFormats.MailMessageListData.Name);
                if (data != null)
                {
                    var vm = emailComposer?.DataContext as ComposeEmailViewModel;
                    // Comparing with true treats a missing view model like a command that cannot
                    // execute. Handled is set only when the command actually ran.
                    if (vm?.MailMessagesDroppedCommand.CanExecute(null) == true)
                    {
                        vm?.MailMessagesDroppedCommand.Execute(data);
                        e.Handled = true;
                    }
                }
            }
            else if (e.Data.GetDataPresent(OrganizerDataFormats.MailMessagePartListData.Name))
            {
                List<MailMessagePartInfo> mailMessageParts = e.Data.GetData<List<MailMessagePartInfo>>(OrganizerDataFormats.MailMessagePartListData.Name);
                if (mailMessageParts != null && mailMessageParts.Any())
                {
                    var vm = emailComposer?.DataContext as ComposeEmailViewModel;
                    if (vm?.MailMessagePartsPastedCommand.CanExecute(null) == true)
                    {
                        // Each part becomes an account id and message part id pair, so a part with
                        // AccountId 3 and MessagePartId 42 is passed as (3, 42). Select is lazy,
                        // so the pairs are built only when the command enumerates them.
                        vm?.MailMessagePartsPastedCommand.Execute(mailMessageParts.Select(mp => new KeyValuePair<int, ulong>(mp.AccountId, mp.MessagePartId)));
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// The outgoing account stays null when the composer has no ComposeEmailViewModel or no
        /// selected account, and NewMail then runs with null.
        /// </summary>
        private void OnCreateComposeWindow()
        {
            Account outgoingAccount = null;
            var viewModel = emailComposer.DataContext as ComposeEmailViewModel;
            if (viewModel != null)
                outgoingAccount = viewModel.SelectedAccount?.Account;

            // The shared commands are looked up in the main window's resources under
            // WindowCommands; if that entry is absent or of another type, nothing happens.
            var mainWindowCommands = Application.Current.MainWindow.Resources["WindowCommands"] as IMainWindowCommands;

            if (mainWindowCommands != null)
            {
                mainWindowCommands.NewMail.Execute(outgoingAccount);
            }
        }
    }
}
