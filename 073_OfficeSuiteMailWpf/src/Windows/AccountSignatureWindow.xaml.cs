/*
 * Dialog window that shows the account signatures view model, resolved from the service locator,
 * with the given account's signature preselected. The constructor connects the view model's Yes/No
 * confirmations and premium-feature request to this window. Closing cleans up the signature editor
 * and clears the data context. The OK button closes the window through the dispatcher.
 */
using OfficeSuite.Organizer.Common.Data;
using QuareFen.Wpf.Dialogs;
using OfficeSuite.Mail.Wpf.ViewModels.SignatureManager;
using CommonServiceLocator;
using System;
using System.Windows;
using MiraLor.LockedFeatures;
using MiraLor.Utils.Analytics;
using OfficeSuite.Organizer.Wpf.Actions;
using QuareFen.Wpf.InteractionRequest;
using MessageBoxButton = QuareFen.Wpf.Dialogs.MessageBoxButton;

namespace OfficeSuite.Mail.Wpf.Windows
{
    /// <summary>
    /// Interaction logic for AccountSignatureWindow.xaml
    /// </summary>
    public partial class AccountSignatureWindow : DialogWindow2
    {
        public AccountSignatureWindow(
            Account account)
            : base()
        {
            InitializeComponent();
            var dataContext = ServiceLocator.Current.GetInstance<AccountSignaturesViewModel>();
            dataContext.SelectSignatureViewModel.SelectAccountSignature(account);
            DataContext = dataContext;
            Closed += AccountSignatureWindow_Closed;

            // The signature list's requests come to this window: whether to save the edited signature and whether to
            // delete one are asked Yes or No, and a free user is shown the locked feature's dialog.
            var signatures = dataContext.SelectSignatureViewModel;
            this.AttachInteraction(signatures.ConfirmSaveSignatureContentInteraction, new ShowSimpleMessageBoxDialogAction { MessageBoxButton = MessageBoxButton.YesNo });
            this.AttachInteraction(signatures.ConfirmDeleteSignatureInteraction, new ShowSimpleMessageBoxDialogAction { MessageBoxButton = MessageBoxButton.YesNo });
            signatures.ShowPremiumDialog.Raised += OnShowPremiumDialog;
        }

        private void OnShowPremiumDialog(object sender, InteractionRequestedEventArgs<object> e)
        {
            // The request's context is cast straight to LockedPremiumFeature, so a request raised
            // with any other context throws InvalidCastException here.
            ServiceLocator.Current.GetInstance<ILockedFeatureDialogService>()
                .ShowLockedFeatureDialog(((Organizer.Wpf.ViewModels.LockedPremiumFeature)e.Context).FeatureId, this, TriggeredBySource.PremiumFeature);
            // The callback gets no result and only tells the requester that the interaction is
            // over, after the locked feature dialog call has returned.
            e.Callback(null);
        }

        private void AccountSignatureWindow_Closed(object sender, EventArgs e)
        {
            (this.DataContext as AccountSignaturesViewModel)?.SignatureEditorViewModel?.Cleanup();
            // Clearing DataContext after the cleanup detaches the window's bindings from the view
            // model.
            this.DataContext = null;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // Close is queued on the dispatcher instead of being called inline, so it runs after
            // the click handler has returned.
            Application.Current.Dispatcher.InvokeAsync(() => { Close(); });
        }
    }
}
