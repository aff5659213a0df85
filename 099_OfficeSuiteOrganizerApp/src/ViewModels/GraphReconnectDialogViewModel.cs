/*
 * Backs a dialog listing mail accounts that need to be reconnected, with one row per account and
 * singular or plural texts depending on how many there are. Initialize has to be called with the
 * accounts before the dialog is shown. The two commands record the user's choice in Result and
 * then raise CloseInteraction, so the caller reads Result once the dialog has closed.
 */
using System.Collections.ObjectModel;
using OfficeSuite.Framework;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Mail.Core;
using OfficeSuite.Organizer.Wpf.Utils;
using Prism.Commands;
using Prism.Mvvm;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Wpf.InteractionRequest;
using ILogger = OfficeSuite.Framework.ILogger;

namespace OfficeSuite.Organizer.App.ViewModels
{
    public class GraphReconnectAccountItemViewModel
    {
        public GraphReconnectAccountItemViewModel(IMailAccount account)
        {
            Email = account.MailAddress;
            DisplayName = account.DisplayName;
            // Initials are taken from the display name, or from the mail address when the display
            // name is null, empty or whitespace.
            var name = string.IsNullOrWhiteSpace(account.DisplayName) ? account.MailAddress : account.DisplayName;
            Initials = new Organizer.Wpf.Utils.ProfileUtils().ExtractInitialsFromName(name);
        }

        public string Email { get; }

        public string DisplayName { get; }

        public string Initials { get; }
    }

    /// <summary>
    /// View model for the Microsoft 365 connection update dialog.
    /// </summary>
    public class GraphReconnectDialogViewModel : BindableBase
    {
        private readonly ILogger logger;
        private string title;
        private string description;
        private string reconnectButtonText;

        public InteractionRequest CloseInteraction { get; } = new InteractionRequest();

        public GraphReconnectDialogViewModel(ILogger logger)
        {
            this.logger = logger;
            ReconnectCommand = new DelegateCommand(OnReconnect);
            LaterCommand = new DelegateCommand(OnLater);
            Accounts = new ObservableCollection<GraphReconnectAccountItemViewModel>();
        }

        public ObservableCollection<GraphReconnectAccountItemViewModel> Accounts { get; }

        public DelegateCommand ReconnectCommand { get; }

        public DelegateCommand LaterCommand { get; }

        /// <summary>
        /// Holds the enum's default value until one of the commands runs.
        /// </summary>
        public GraphReconnectDialogResult Result { get; private set; }

        public string Title
        {
            get => title;
            private set => SetProperty(ref title, value);
        }

        public string Description
        {
            get => description;
            private set => SetProperty(ref description, value);
        }

        public string ReconnectButtonText
        {
            get => reconnectButtonText;
            private set => SetProperty(ref reconnectButtonText, value);
        }

        public string LaterButtonText => OfficeStrings.OSM_GraphReconnectDialogLaterButton;

        public void Initialize(System.Collections.Generic.IReadOnlyList<IMailAccount> accounts)
        {
            // Cleared first so repeated calls replace the rows instead of adding to them.
            Accounts.Clear();
            foreach (var account in accounts)
            {
                Accounts.Add(new GraphReconnectAccountItemViewModel(account));
            }

            // Zero or one account both count as single, so an empty list still gets the singular
            // texts; with three accounts the button text is the multiple-account format filled
            // with 3.
            var isSingle = Accounts.Count <= 1;
            Title = isSingle ? OfficeStrings.OSM_GraphReconnectDialogTitleSingle : OfficeStrings.OSM_GraphReconnectDialogTitleMultiple;
            Description = isSingle ? OfficeStrings.OSM_GraphReconnectDialogDescriptionSingle : OfficeStrings.OSM_GraphReconnectDialogDescriptionMultiple;
            ReconnectButtonText = isSingle
                ? OfficeStrings.OSM_GraphReconnectAccountButton
                : string.Format(OfficeStrings.OSM_GraphReconnectDialogReconnectButtonMultiple, Accounts.Count);
        }

        private void OnReconnect()
        {
            // Result is set before the close is raised so it is already in place when the dialog's
            // owner reacts to the close.
            Result = GraphReconnectDialogResult.Reconnect;
            CloseInteraction.RaiseAsync().Forget(logger);
        }

        private void OnLater()
        {
            Result = GraphReconnectDialogResult.Dismissed;
            CloseInteraction.RaiseAsync().Forget(logger);
        }
    }
}
