/*
 * Mail settings page view model. It opens the shortcuts window, saves whether a
 * default-mail-client check runs at startup, and runs that check on demand through an
 * IMapiRegistryManager taken from the service locator. The check is event-driven: the manager
 * raises a confirmed event or a prompt event, and each handler unsubscribes itself and then shows
 * a confirmation dialog through one of two dialog interactions. For the prompt, a Yes answer is
 * written back into the event arguments. The startup flag is read once in the constructor and
 * written through to the settings service on every set.
 */
namespace OfficeSuite.Organizer.App.ViewModels.FileMenu
{
    using System;
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;
    using Microsoft.Practices.ServiceLocation;
    using OfficeSuite.Framework;
    using OfficeSuite.Framework.Wpf.Prism;
    using OfficeSuite.Framework.Wpf.Prism.Dialogs;
    using OfficeSuite.Mail.Wpf.Utils;
    using OfficeSuite.Organizer.Common;
    using OfficeSuite.Organizer.Configuration;
    using OfficeSuite.Organizer.Core.ServiceInterfaces;
    using OfficeSuite.Organizer.Wpf.Windows.Services;
    using MiraLor;
    using MiraLor.Utils.UWP;
    using MiraLor.Localization;

    public class MailSettingsViewModel : ViewModelBase
    {
        ILogger logger;
        ILocalization localization;
        IShortcutsSettingsWindowService shortcutsSettingsWindowService;
        bool performIsDefaultMailClientCheckOnStartup;
        IApplicationSettingsService appSettingsService;
        IConfirmationDialogInteraction defaultMailDialogInteraction;
        IConfirmationDialogInteraction promptForDefaultMailClientDialogInteraction;
        IGlobalSettings globalSettings;
        IUwpIdentifier uwpIdentifier;


        public MailSettingsViewModel(ILogger logger, ILocalization localization,
            IShortcutsSettingsWindowService shortcutsSettingsWindowService,
            IApplicationSettingsService appSettingsService,
            IGlobalSettings globalSettings, 
            IUwpIdentifier uwpIdentifier)
        {
            this.logger = logger;
            this.shortcutsSettingsWindowService = shortcutsSettingsWindowService;
            this.localization = localization;

            this.ShowShortcutsWindowCommand = new RelayCommand(OnShowShortcutsWindow);
            this.CheckIsDefaultMailClient = new RelayCommand(OnCheckIsDefaultMailClient);

            this.appSettingsService = appSettingsService;
            // Read once here. Later changes come only through the property setter, which also
            // saves them.
            this.performIsDefaultMailClientCheckOnStartup = appSettingsService.GetValue<bool>(ApplicationSettingsDefinitions.PerformCheckForDefaultMailClientOnStartup);
            // One interaction object per dialog kind. Each is exposed through its own read-only
            // property below so the view can bind to it.
            this.defaultMailDialogInteraction = new ConfirmationDialogInteraction();
            this.promptForDefaultMailClientDialogInteraction = new ConfirmationDialogInteraction();

            this.globalSettings = globalSettings;
            this.uwpIdentifier = uwpIdentifier;
        }

        public IConfirmationDialogInteraction DefaultMailDialogInteraction
        {
            get { return this.defaultMailDialogInteraction; }
        }

        public IConfirmationDialogInteraction PromptForDefaultMailClientDialogInteraction
        {
            get { return this.promptForDefaultMailClientDialogInteraction; }
        }

        /// <summary>
        /// Evaluated on every read; the result is not cached.
        /// </summary>
        public bool IsRunningAsUwp 
        { 
            get 
            { 
                return uwpIdentifier.IsRunningAsUwp(); 
            } 
        }


        /// <summary>
        /// Opens the shortcuts settings window.
        /// </summary>
        void OnShowShortcutsWindow()
        {
            this.shortcutsSettingsWindowService.ShowWindow();
        }

        /// <summary>
        /// Ignores any sender that is not an IMapiRegistryManager. Unsubscribing first makes the
        /// handler fire once, so a later check must subscribe again.
        /// </summary>
        void OnDefaulMailClientConfirmed(object sender, EventArgs args)
        {
            var mapiManager = sender as IMapiRegistryManager;

             if (mapiManager != null)
            {
                mapiManager.DefaulMailClientConfirmed -= OnDefaulMailClientConfirmed;
               

                // A null application name becomes an empty title.
                var confirmDialog = new Framework.Wpf.Prism.Dialogs.DialogConfirmation()
                {
                    Title = this.globalSettings.ApplicationName ?? string.Empty,
                    Content = EldaNix.Current.Resources.LStr("OSM_Settings_ConfirmedAsDefault_Text")

                };

                // The callback is empty, so whatever answer the user gives to this dialog is not
                // used.
                this.defaultMailDialogInteraction.ShowDialog(confirmDialog, callBack =>
                {
                 
                });
            }
        }

        void OnPromptForDefaultMailClient(object sender, EventArgs args)
        {
            var mapiManager = sender as IMapiRegistryManager;
            // Ignores any sender that is not an IMapiRegistryManager. It then unsubscribes itself,
            // as the confirmed handler does.
            if (mapiManager != null)
            {
                mapiManager.PromptForDefaultMailClient -= OnPromptForDefaultMailClient;

                var promptConfirmation = new Framework.Wpf.Prism.Dialogs.DialogConfirmation()
                {
                    Title = this.globalSettings.ApplicationName ?? string.Empty,
                    Content = EldaNix.Current.Resources.LStr("OSM_Settings_PromptToSetAsDefaultMail_Text")
                };

                // The answer arrives in the callback. Only a Yes together with
                // DefaultMailClientCheckEventArgs sets SetAsDefaultMailClient; any other answer or
                // argument type leaves the arguments unchanged.
                this.promptForDefaultMailClientDialogInteraction.ShowDialog(promptConfirmation, callBack =>
                {
                    var promptArgs = args as DefaultMailClientCheckEventArgs;
                    if (promptArgs != null && callBack.ConfirmResult == MessageBoxResult.Yes)
                    {
                        promptArgs.SetAsDefaultMailClient = true;
                    }
                });
            }
        }

        void OnCheckIsDefaultMailClient()
        {
            try
            {
                var manager = ServiceLocator.Current.GetInstance<IMapiRegistryManager>();
                // Removing both handlers before adding them leaves at most one subscription each.
                // Repeated clicks therefore do not stack handlers, and removing a handler that is
                // not attached has no effect.
                manager.DefaulMailClientConfirmed -= OnDefaulMailClientConfirmed;
                manager.PromptForDefaultMailClient -= OnPromptForDefaultMailClient;
                manager.DefaulMailClientConfirmed += OnDefaulMailClientConfirmed;
                manager.PromptForDefaultMailClient += OnPromptForDefaultMailClient;
                // Any exception from resolving the manager, changing subscriptions or running the
                // check is caught by the handler below, logged and not rethrown.
                manager.EnsureIsDefaultMailClient();
            }
            catch(Exception ex)
            {
                this.logger.LogException(ex);
            }
        
        }

        public RelayCommand ShowShortcutsWindowCommand { get; set; }
        public RelayCommand CheckIsDefaultMailClient { get; set; }
      
        public bool PerformIsDefaultMailClientCheckOnStartup
        {
            get
            {
                return this.performIsDefaultMailClientCheckOnStartup;
            }
            set
            {
                // Every set writes through to the settings store, even when the value is
                // unchanged, and raises no property-changed notification.
                this.performIsDefaultMailClientCheckOnStartup = value;

                this.appSettingsService.SetValue<bool>(ApplicationSettingsDefinitions.PerformCheckForDefaultMailClientOnStartup, value);
            }
        }
    }
}
