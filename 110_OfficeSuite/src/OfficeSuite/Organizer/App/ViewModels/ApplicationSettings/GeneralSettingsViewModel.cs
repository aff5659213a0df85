/*
 * General settings page with two boolean options and a command that checks whether this
 * application is the default mail client. `LoadAsync` reads both options from the read-only
 * organizer settings. It wraps each one in a `SettingValue` that carries a lambda for writing the
 * value back into a settings context. The command gets a manager from the factory, subscribes to
 * its confirmation and prompt events, and then starts the check. Each handler unsubscribes itself
 * and shows its message through an interaction request. The answer to the prompt is passed back in
 * the event args.
 */
using QuareFen;
using QuareFen.Configuration;
using QuareFen.Presentation.Settings;
using QuareFen.Wpf.Dialogs;
using OfficeSuite.Framework;
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Mail.Wpf.Core;
using OfficeSuite.Mail.Wpf.Utils;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using Prism.Commands;
using System;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.App.ViewModels.ApplicationSettings
{
    public class GeneralSettingsViewModel : SettingsViewModelBase
    {
        private readonly ILogger logger;
        private readonly IGlobalSettings globalSettings;
        private readonly IJsonSettings<IOrganizerSettings> organizerSettings;
        /// <summary>
        /// Called on every run of the command, so each check uses the manager returned for that
        /// run.
        /// </summary>
        private readonly Func<IMapiRegistryManager> mapiRegistryManagerFactory;

        public override object Name => SettingsCategory.General;

        public DelegateCommand CheckIsDefaultMailClientCommand { get; }

        /// <summary>
        /// The view handles this request to show the "confirmed as default" message.
        /// </summary>
        public InteractionRequest<Notification, MessageBoxResult> DefaultMailDialogInteraction { get; } = new InteractionRequest<Notification, MessageBoxResult>();

        /// <summary>
        /// The view handles this request to ask whether to become the default mail client; a Yes
        /// answer is written back into the event args.
        /// </summary>
        public InteractionRequest<Notification, MessageBoxResult> PromptForDefaultMailClientDialogInteraction { get; } = new InteractionRequest<Notification, MessageBoxResult>();

        public GeneralSettingsViewModel(
            ILogger logger,
            IGlobalSettings globalSettings,
            IJsonSettings<IOrganizerSettings> organizerSettings,
            IApplicationSettingsService applicationSettingsService,
            Func<IMapiRegistryManager> mapiRegistryManagerFactory)
        {
            this.logger = logger;
            this.globalSettings = globalSettings;
            this.organizerSettings = organizerSettings;
            this.mapiRegistryManagerFactory = mapiRegistryManagerFactory;

            CheckIsDefaultMailClientCommand = new DelegateCommand(CheckIsDefaultMailClientCommandExecuted);
        }

        private void CheckIsDefaultMailClientCommandExecuted()
        {
            try
            {
                var mapiRegistryManager = mapiRegistryManagerFactory();
                // Both handlers are attached before `EnsureIsDefaultMailClient` runs, so events
                // raised during that call reach them. Any exception from the factory, the
                // subscriptions or the check is logged and not rethrown.
                mapiRegistryManager.DefaulMailClientConfirmed += OnDefaulMailClientConfirmed;
                mapiRegistryManager.PromptForDefaultMailClient += OnPromptForDefaultMailClient;
                mapiRegistryManager.EnsureIsDefaultMailClient();
            }
            catch (Exception ex)
            {
                logger.LogException(ex);
            }
        }

        private async void OnDefaulMailClientConfirmed(object sender, EventArgs args)
        {
            if (sender is IMapiRegistryManager mapiRegistryManager)
            {
                // Detaching first means this manager's confirmation is shown at most once per
                // subscription. The sender pattern match skips any sender that is not an
                // `IMapiRegistryManager`.
                mapiRegistryManager.DefaulMailClientConfirmed -= OnDefaulMailClientConfirmed;

                // A null application name becomes an empty title, because the `Notification` is
                // always built with a string.
                var notification = new Notification(globalSettings.ApplicationName ?? "", EldaNix.Current.Resources.LStr("OSM_Settings_ConfirmedAsDefault_Text"));
                await DefaultMailDialogInteraction.RaiseAsync(notification);
            }
        }

        private async void OnPromptForDefaultMailClient(object sender, EventArgs args)
        {
            if (sender is IMapiRegistryManager mapiRegistryManager)
            {
                // Unsubscribes before showing the dialog, so a second prompt event from the same
                // manager is not handled again.
                mapiRegistryManager.PromptForDefaultMailClient -= OnPromptForDefaultMailClient;
                var blockingNotification = new Notification(globalSettings.ApplicationName ?? "", EldaNix.Current.Resources.LStr("OSM_Settings_PromptToSetAsDefaultMail_Text"));
                var dialogResult = await PromptForDefaultMailClientDialogInteraction.RaiseAsync(blockingNotification);

                // `SetAsDefaultMailClient` is set only when the args are
                // `DefaultMailClientCheckEventArgs` and the user answered Yes. Any other answer,
                // or args of another type, leaves the flag untouched.
                if (args is DefaultMailClientCheckEventArgs defaultMailClientCheckEventArgs && dialogResult == MessageBoxResult.Yes)
                {
                    defaultMailClientCheckEventArgs.SetAsDefaultMailClient = true;
                }
            }
        }

        /// <summary>
        /// Both properties stay null until this runs, so the view must call it before binding to
        /// them.
        /// </summary>
        public override Task LoadAsync()
        {
            PerformIsDefaultMailClientCheckOnStartup = new SettingValue<bool>(
                organizerSettings.ReadOnly.GeneralSettings.PerformIsDefaultMailClientCheckOnStartup,
                (context, value) => ((IOrganizerSettings)context).GeneralSettings.PerformIsDefaultMailClientCheckOnStartup = value);

            PromptForConfirmPermanentDeleteOfMessage = new SettingValue<bool>(
                organizerSettings.ReadOnly.GeneralSettings.PromptForConfirmPermanentDeleteOfMessage,
                (context, value) => ((IOrganizerSettings)context).GeneralSettings.PromptForConfirmPermanentDeleteOfMessage = value);

            return Task.CompletedTask;
        }

        /// <summary>
        /// Auto-properties with no change notification. Replacing a wrapper after binding is not
        /// announced to the view.
        /// </summary>
        public SettingValue<bool> PerformIsDefaultMailClientCheckOnStartup { get; set; }
        public SettingValue<bool> PromptForConfirmPermanentDeleteOfMessage { get; set; }
    }
}
