/*
 * Backs the mail settings page: it opens the shortcuts window, checks whether the application is
 * the default mail client, and stores whether that check runs at startup. The check resolves an
 * IMapiRegistryManager, subscribes two handlers to its events, and then calls
 * EnsureIsDefaultMailClient. Each handler detaches itself when it fires and shows a confirmation
 * through one of two dialog interaction objects the view binds to. The prompt handler's callback
 * writes the user's Yes back onto the event args. The startup flag is read once in the constructor
 * and written through to application settings on every assignment.
 */
using System;
using System.Windows;
using System.Windows.Media.Effects;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Win32;
using MiraLor;
using MiraLor.Localization;
using GalreRex.Framework;
using GalreRex.Framework.Wpf.Prism;
using GalreRex.Framework.Wpf.Prism.Dialogs;
using GalreRex.Mail.Wpf.Utils;
using GalreRex.Mail.Wpf.Windows.Services;
using GalreRex.Organizer.Common;
using GalreRex.Organizer.Configuration;
using GalreRex.Organizer.Core.ServiceInterfaces;
using MiraLor.Utils.UWP;

namespace GalreRex.Mail.Wpf.ViewModels.FileMenu
{
    public class MailSettingsViewModel : ViewModelBase
    {
        #region Bindings

        #region Properties

        /// <summary>
        /// The view binds to these interaction objects to host the dialogs the MAPI event handlers
        /// raise; each is created once in the constructor.
        /// </summary>
        public IConfirmationDialogInteraction DefaultMailDialogInteraction => defaultMailDialogInteraction;
        public IConfirmationDialogInteraction PromptForDefaultMailClientDialogInteraction => promptForDefaultMailClientDialogInteraction;
        /// <summary>
        /// Asks the identifier on every read instead of caching the answer.
        /// </summary>
        public bool IsRunningAsUwp => uwpIdentifier.IsRunningAsUwp();

        #endregion

        #region Commands

        public RelayCommand ShowShortcutsWindowCommand { get; set; }
        public RelayCommand CheckIsDefaultMailClient { get; set; }

        #endregion

        #endregion

        #region Private members

        private ILogger logger;
        private ILocalization localization;
        private IShortcutsSettingsWindowService shortcutsSettingsWindowService;
        /// <summary>
        /// Cached copy of the stored setting, read once at construction; the property setter keeps
        /// it and the stored value in step.
        /// </summary>
        private bool performIsDefaultMailClientCheckOnStartup;
        private IApplicationSettingsService appSettingsService;
        private readonly IConfirmationDialogInteraction defaultMailDialogInteraction;
        private readonly IConfirmationDialogInteraction promptForDefaultMailClientDialogInteraction;
        private readonly IGlobalSettings globalSettings;
        private readonly IUwpIdentifier uwpIdentifier;

        #endregion

        #region C'tor

        public MailSettingsViewModel(ILogger logger, ILocalization localization, IShortcutsSettingsWindowService shortcutsSettingsWindowService, IApplicationSettingsService appSettingsService,
            IGlobalSettings globalSettings, IUwpIdentifier uwpIdentifier)
        {
            this.logger = logger;
            this.shortcutsSettingsWindowService = shortcutsSettingsWindowService;
            this.localization = localization;

            ShowShortcutsWindowCommand = new RelayCommand(OnShowShortcutsWindow);
            CheckIsDefaultMailClient = new RelayCommand(OnCheckIsDefaultMailClient);
            this.appSettingsService = appSettingsService;
            // Reads through the constructor parameter; the field assigned just above is what the
            // property setter later writes through.
            performIsDefaultMailClientCheckOnStartup = appSettingsService.GetValue<bool>(ApplicationSettingsDefinitions.PerformCheckForDefaultMailClientOnStartup);

            defaultMailDialogInteraction = new ConfirmationDialogInteraction();
            promptForDefaultMailClientDialogInteraction = new ConfirmationDialogInteraction();
            this.globalSettings = globalSettings;
            this.uwpIdentifier = uwpIdentifier;
        }
        #endregion

        #region Methods

        private void OnShowShortcutsWindow()
        {
            shortcutsSettingsWindowService.ShowWindow();
        }

        /// <summary>
        /// Tells the user that the application has been confirmed as the default mail client
        /// </summary>
        private void OnDefaulMailClientConfirmed(object sender, EventArgs args)
        {
            // Senders that are not an IMapiRegistryManager are ignored, and no dialog is shown for
            // them.
            if (sender is IMapiRegistryManager mapiRegistryManager)
            {
                // Detaching before the dialog opens means this subscription answers only one
                // event.
                mapiRegistryManager.DefaulMailClientConfirmed -= OnDefaulMailClientConfirmed;
                // The title falls back to an empty string when ApplicationName is null, and the
                // text is a localized resource looked up through EldaNix.Current cast to the WPF
                // Application; the empty callback means the answer is not used.
                defaultMailDialogInteraction.ShowDialog(new DialogConfirmation
                {
                    Title = globalSettings.ApplicationName ?? "",
                    Content = ((System.Windows.Application)EldaNix.Current).Resources.LStr("OSM_Settings_ConfirmedAsDefault_Text")
                },
                callBack => { });
            }
        }

        private void OnPromptForDefaultMailClient(object sender, EventArgs args)
        {
            if (sender is IMapiRegistryManager mapiRegistryManager)
            {
                // Detached for the same reason as the confirmation handler, so this subscription
                // answers one prompt.
                mapiRegistryManager.PromptForDefaultMailClient -= OnPromptForDefaultMailClient;
                promptForDefaultMailClientDialogInteraction.ShowDialog(new DialogConfirmation()
                {
                    Title = globalSettings.ApplicationName ?? "",
                    Content = ((System.Windows.Application)EldaNix.Current).Resources.LStr("OSM_Settings_PromptToSetAsDefaultMail_Text")
                },
                    callBack =>
                    {
                        // Only a Yes answer on args of this type sets the flag on the same args
                        // object raised with the event; any other answer leaves it unchanged.
                        if (args is DefaultMailClientCheckEventArgs defaultMailClientCheckEventArgs && GalreRex.Framework.Wpf.Prism.MessageBoxResult.Yes == callBack.ConfirmResult)
                        {
                            defaultMailClientCheckEventArgs.SetAsDefaultMailClient = true;
                        }
                    }
                );
            }
        }

        private void OnCheckIsDefaultMailClient()
        {
            try
            {
                // The manager is resolved from the service locator on each run rather than
                // injected.
                var mapiRegistryManager = ServiceLocator.Current.GetInstance<IMapiRegistryManager>();
                // Both handlers are attached before EnsureIsDefaultMailClient, so events raised
                // during that call reach them.
                mapiRegistryManager.DefaulMailClientConfirmed += OnDefaulMailClientConfirmed;
                mapiRegistryManager.PromptForDefaultMailClient += OnPromptForDefaultMailClient;
                mapiRegistryManager.EnsureIsDefaultMailClient();
            }
            catch (Exception exception)
            {
                // Any exception, including a failed resolution, is logged and not rethrown, so the
                // command never fails outward.
                logger.LogException(exception);
            }
        }

        #endregion

        #region Properties

        public bool PerformIsDefaultMailClientCheckOnStartup
        {
            get { return performIsDefaultMailClientCheckOnStartup; }
            // Each assignment updates the cached value and writes it straight to application
            // settings, even when the value is unchanged.
            set
            {
                performIsDefaultMailClientCheckOnStartup = value;
                appSettingsService.SetValue(ApplicationSettingsDefinitions.PerformCheckForDefaultMailClientOnStartup, value);
            }
        }
        #endregion
    }
}
