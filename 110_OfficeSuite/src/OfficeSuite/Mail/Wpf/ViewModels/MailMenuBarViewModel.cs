/*
 * Drives the mail menu bar: an online/offline toggle, help and feedback links, and bindable copies
 * of the current sort type, filter, folder and application state. Sort, filter and folder arrive
 * as messages through the injected message broker. Application state arrives through the
 * application's StateChanged event, which also rewrites the localized caption of the toggle. The
 * toggle command disables itself while a switch is running and re-enables when the switch finishes
 * or fails. Cleanup detaches from StateChanged before running the base cleanup.
 */
using System;
using MiraLor.Localization;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using OfficeSuite.Mail.Core;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Wpf.Enums;
using OfficeSuite.Mail.Wpf.Extensions;
using OfficeSuite.Mail.Wpf.Utils;
using OfficeSuite.Mail.Core.Enums;
using OfficeSuite.Mail.Wpf.Messages;
using OfficeSuite.Mail.Storage.Entities;

namespace OfficeSuite.Mail.Wpf.ViewModels
{
    public class MailMenuBarViewModel : ViewModelHandling
    {
        /// <summary>
        /// Both link constants are opened through OpenUrl by their commands.
        /// </summary>
        private const string SendFeedbackUrl = "https://feedback.example/forms/mail";
        private const string MailHelpUrl = "https://help.example/helpcenter/windows/en/mail.html";

        private readonly ILogger logger;
        private readonly IApplication application;
        private readonly ILocalization localization;

        private MessageSort mailMessagesSortType;
        private Folder currentFolder;
        /// <summary>
        /// True while ToggleOnlineOfflineExecuted awaits a state change;
        /// ToggleOnlineOfflineCanExecute returns its negation to block a second start.
        /// </summary>
        private bool toggleOnlineOfflineExecuting; 
        private string onlineOfflineMenuText;
        private MessageFilter mailMessagesFilter;
        private ApplicationState applicationState;

        public MailMenuBarViewModel(ILogger logger,
                                    IApplication application,
                                    ILocalization localization,
                                    IMessageBroker messageBroker,
                                    IExceptionHelper exceptionHelper) : base(exceptionHelper)
        {
            this.logger = logger;
            this.application = application;
            this.localization = localization;
            // The broker is set as the messenger before the Register calls below, so those
            // subscriptions are made on it.
            this.MessengerInstance = messageBroker;

            // The initial state and caption are taken from the application directly, so the menu
            // has correct text before the first StateChanged event arrives.
            this.ApplicationState = this.application.State;
            this.ToggleOnlineOffline = new RelayCommand(this.ToggleOnlineOfflineExecuted, this.ToggleOnlineOfflineCanExecute);
            this.OpenMailHelpCommand = new RelayCommand(this.OpenMailHelpExecuted);
            this.SendFeedbackCommand = new RelayCommand(this.SendFeedbackExecuted);

            // Detached again in Cleanup.
            this.application.StateChanged += this.ApplicationStateChanged;
            this.SetOnlineOfflineMenuText(application.State);

            // Each handler only copies one value from its message into a property that notifies on
            // change, so repeated messages with the same value cause no UI update.
            this.MessengerInstance.Register<MailSortTypeMessage>(this, this.UpdateSortType);
            this.MessengerInstance.Register<MailFilterMessage>(this, this.UpdateFilter);
            this.MessengerInstance.Register<CurrentFolderMessage>(this, this.UpdateCurrentFolder);
        }

        public RelayCommand ToggleOnlineOffline { get; private set; }
        
        public string OnlineOfflineMenuText
        {
            get
            {
                return this.onlineOfflineMenuText;
            }
            set
            {
                if (value == this.onlineOfflineMenuText)
                    return;

                this.onlineOfflineMenuText = value;
                this.RaisePropertyChanged(nameof(this.OnlineOfflineMenuText));
            }
        }


        public MessageSort MailMessagesSortType
        {
            get
            {
                return this.mailMessagesSortType;
            }
            private set
            {
                if (this.mailMessagesSortType != value)
                {
                    this.mailMessagesSortType = value;
                    this.RaisePropertyChanged(nameof(this.MailMessagesSortType));
                }
            }
        }

        public MessageFilter MailMessagesFilter
        {
            get
            {
                return this.mailMessagesFilter;
            }
            set
            {
                if (this.mailMessagesFilter != value)
                {
                    this.mailMessagesFilter = value;
                    this.RaisePropertyChanged(nameof(this.MailMessagesFilter));
                }
            }
        }

        public Folder CurrentFolder
        {
            get
            {

                return this.currentFolder;
            }
            private set
            {
                if (this.currentFolder != value)
                {
                    this.currentFolder = value;
                    this.RaisePropertyChanged(nameof(this.CurrentFolder));
                }
            }
        }

        public RelayCommand OpenMailHelpCommand { get; set; }

        public RelayCommand SendFeedbackCommand { get; set; }

        public ApplicationState ApplicationState
        {
            get
            {
                return this.applicationState;
            }
            private set
            {
                if (this.applicationState != value)
                {
                    this.applicationState = value;
                    this.RaisePropertyChanged(nameof(this.ApplicationState));
                }
            }
        }

        public override void Cleanup()
        {
            this.application.StateChanged -= this.ApplicationStateChanged;
            
            base.Cleanup();
        }

        /// <summary>
        /// Because the method is async void, exceptions cannot reach the caller, so they are caught
        /// and logged here. The command is disabled before the await, so a second click during the
        /// switch cannot start another transition.
        /// </summary>
        public async void ToggleOnlineOfflineExecuted()
        {
            this.toggleOnlineOfflineExecuting = true;
            this.ToggleOnlineOffline.RaiseCanExecuteChanged();
            try
            {
                // Only the Offline state leads to going online; every other state takes the
                // offline path.
                if (this.application.State == ApplicationState.Offline)
                {
                    await this.application.GoOnlineAsync();
                }
                else
                {
                    await this.application.GoOfflineAsync();
                }

                this.toggleOnlineOfflineExecuting = false;
                this.ToggleOnlineOffline.RaiseCanExecuteChanged();
            }
            catch (Exception e)
            {
                this.logger.LogException(e);
            }
            finally
            {
                // Runs after both success and failure, so a failed switch never leaves the command
                // disabled.
                this.toggleOnlineOfflineExecuting = false;
                this.ToggleOnlineOffline.RaiseCanExecuteChanged();
            }
        }

        public bool ToggleOnlineOfflineCanExecute()
        {
            return !this.toggleOnlineOfflineExecuting;
        }

        private void OpenMailHelpExecuted()
        {
            this.OpenUrl(MailHelpUrl);
        }

        private void SendFeedbackExecuted()
        {
            this.OpenUrl(SendFeedbackUrl);
        }

        private void OpenUrl(string url)
        {
            try
            {
                // Hands the URL to the shell to open with its default handler. A failure, for
                // example when no handler is registered, is logged instead of thrown.
                System.Diagnostics.Process.Start(url);
            }
            catch (Exception e)
            {
                this.logger.LogException(e);
            }
        }

        private void ApplicationStateChanged(object sender, ApplicationStateChangedEventArgs e)
        {
            // The caption is updated before ApplicationState, so listeners to ApplicationState
            // already see the matching caption.
            this.SetOnlineOfflineMenuText(e.State);
            this.ApplicationState = e.State;
        }

        private void SetOnlineOfflineMenuText(ApplicationState state)
        {
            // Offline shows the localized go-online caption; any other state shows the go-offline
            // caption.
            this.OnlineOfflineMenuText = state == ApplicationState.Offline
                ? this.localization.Localize("OSM_MenuBarGoOnline")
                : this.localization.Localize("OSM_MenuBarGoOffline");
        }

        private void UpdateSortType(MailSortTypeMessage message)
        {
            this.MailMessagesSortType = message.SortType;
        }

        private void UpdateFilter(MailFilterMessage filter)
        {
            this.MailMessagesFilter = filter.Filter;
        }

        private void UpdateCurrentFolder(CurrentFolderMessage message)
        {
            this.CurrentFolder = message.CurrentFolder;
        }
    }
}
