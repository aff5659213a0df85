/*
 * Backs the general application settings page. LoadAsync reads two boolean options from the
 * application settings repository, wraps each in a ChangeTracking value and registers a callback
 * with the SourceUpdater that writes it back. UpdateSourceAsync then runs those callbacks through
 * the updater. The two properties only work after LoadAsync, because their tracking fields are
 * created there. A separate command asks a newly created MAPI registry manager whether this is the
 * default mail client and turns its two events into dialog interactions. Validation always
 * succeeds, and activation and deactivation do nothing.
 */
using QuareFen;
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.Presentation.Settings;
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Framework;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Mail.Wpf.Utils;
using DefaultMailClientCheckEventArgs = GalreRex.Mail.Wpf.Utils.DefaultMailClientCheckEventArgs;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Settings;
using Prism.Commands;
using Prism.Mvvm;

namespace OfficeSuite.Organizer.App.ViewModels.ApplicationSettings;

public class GeneralSettingsViewModel : BindableBase, ISettingsPageViewModel, IAsyncLoadable
{
    private readonly ILogger logger;
    private readonly IGlobalSettings globalSettings;
    private readonly IApplicationSettingsRepository applicationSettingsRepository;
    private readonly Func<IMapiRegistryManager> mapiRegistryManagerFactory;
    private readonly SourceUpdater sourceUpdater = new();
    /// <summary>
    /// Both tracking fields stay unassigned until LoadAsync runs, so the bound properties must not
    /// be touched before loading.
    /// </summary>
    private ChangeTracking<bool> performIsDefaultMailClientCheckOnStartup;
    private ChangeTracking<bool> promptForConfirmPermanentDeleteOfMessage;

    public InteractionRequest<Notification, QuareFen.Wpf.Dialogs.MessageBoxResult> DefaultMailDialogInteraction { get; } = new ();
    public InteractionRequest<Notification, QuareFen.Wpf.Dialogs.MessageBoxResult> PromptForDefaultMailClientDialogInteraction { get; } = new ();

    public GeneralSettingsViewModel(
        ILogger logger,
        IGlobalSettings globalSettings,
        IApplicationSettingsRepository applicationSettingsRepository,
        Func<IMapiRegistryManager> mapiRegistryManagerFactory)
    {
        this.logger = logger;
        this.globalSettings = globalSettings;
        this.applicationSettingsRepository = applicationSettingsRepository;
        this.mapiRegistryManagerFactory = mapiRegistryManagerFactory;
        // The command has no CanExecute delegate, so it can always run, and each run goes through
        // CheckIsDefaultMailClientCommandExecuted.
        CheckIsDefaultMailClientCommand = new DelegateCommand(CheckIsDefaultMailClientCommandExecuted);
    }

    public Task ActivateAsync(CancellationToken cancellationToken)
    {
        return Task.CompletedTask;
    }

    public Task DeactivateAsync(CancellationToken cancellationToken)
    {
        return Task.CompletedTask;
    }

    public DelegateCommand CheckIsDefaultMailClientCommand { get; }

    /// <summary>
    /// Each run creates a new manager from the factory and subscribes both handlers before calling
    /// EnsureIsDefaultMailClient, so events raised during that call are caught. Any exception is
    /// logged and not rethrown, because nothing above the command would handle it.
    /// </summary>
    private void CheckIsDefaultMailClientCommandExecuted()
    {
        try
        {
            IMapiRegistryManager mapiRegistryManager = mapiRegistryManagerFactory();

            mapiRegistryManager.DefaulMailClientConfirmed += OnDefaulMailClientConfirmed;
            mapiRegistryManager.PromptForDefaultMailClient += OnPromptForDefaultMailClient;

            mapiRegistryManager.EnsureIsDefaultMailClient();
        }
        catch (Exception ex)
        {
            logger.LogError(ex);
        }
    }

    /// <summary>
    /// This is an async void event handler. It finds the manager through the sender and
    /// unsubscribes itself, so a given manager shows this confirmation at most once. If the sender
    /// is not an IMapiRegistryManager, no dialog is shown.
    /// </summary>
    private async void OnDefaulMailClientConfirmed(object? sender, EventArgs args)
    {
        if (sender is not IMapiRegistryManager mapiRegistryManager)
        {
            return;
        }

        mapiRegistryManager.DefaulMailClientConfirmed -= OnDefaulMailClientConfirmed;

        // A null application name becomes an empty dialog title.
        Notification notification = new Notification(globalSettings.ApplicationName ?? "", OfficeStrings.OSM_Settings_ConfirmedAsDefault_Text);
        await DefaultMailDialogInteraction.RaiseAsync(notification);
    }

    /// <summary>
    /// This handler unsubscribes itself the same way, then shows the prompt and waits for the
    /// user's answer. The handler is async void, so the flag on the event args is set only after
    /// the dialog completes, not before the event call returns.
    /// </summary>
    private async void OnPromptForDefaultMailClient(object? sender, EventArgs args)
    {
        if (sender is not IMapiRegistryManager mapiRegistryManager)
        {
            return;
        }

        mapiRegistryManager.PromptForDefaultMailClient -= OnPromptForDefaultMailClient;

        Notification notification = new Notification(globalSettings.ApplicationName ?? "", OfficeStrings.OSM_Settings_PromptToSetAsDefaultMail_Text);
        QuareFen.Wpf.Dialogs.MessageBoxResult result = await PromptForDefaultMailClientDialogInteraction.RaiseAsync(notification);

        // The flag is changed only for a Yes answer combined with DefaultMailClientCheckEventArgs.
        // Any other answer or args type leaves it as it was.
        if (args is DefaultMailClientCheckEventArgs defaultMailClientCheckEventArgs
            && result == QuareFen.Wpf.Dialogs.MessageBoxResult.Yes)
        {
            defaultMailClientCheckEventArgs.SetAsDefaultMailClient = true;
        }
    }

    /// <summary>
    /// Get and set work directly on the tracker's Value. SetProperty raises PropertyChanged only
    /// when the new value differs from the stored one.
    /// </summary>
    public bool PerformIsDefaultMailClientCheckOnStartup
    {
        get => performIsDefaultMailClientCheckOnStartup.Value;
        set => SetProperty(ref performIsDefaultMailClientCheckOnStartup.Value, value);
    }

    public bool PromptForConfirmPermanentDeleteOfMessage
    {
        get => promptForConfirmPermanentDeleteOfMessage.Value;
        set => SetProperty(ref promptForConfirmPermanentDeleteOfMessage.Value, value);
    }

    /// <summary>
    /// Reads IGeneralSettings once and builds a tracker for each option from it. Each tracker is
    /// paired with its own write-back callback in the SourceUpdater. The work is synchronous and
    /// returns a completed task.
    /// </summary>
    public Task LoadAsync(CancellationToken cancellationToken)
    {
        IGeneralSettings generalSettings = applicationSettingsRepository.Read<IGeneralSettings>();
        performIsDefaultMailClientCheckOnStartup = new ChangeTracking<bool>(generalSettings.PerformIsDefaultMailClientCheckOnStartup);
        sourceUpdater.Add(performIsDefaultMailClientCheckOnStartup, UpdatePerformIsDefaultMailClientCheckOnStartupSource);

        promptForConfirmPermanentDeleteOfMessage = new ChangeTracking<bool>(generalSettings.PromptForConfirmPermanentDeleteOfMessage);
        sourceUpdater.Add(promptForConfirmPermanentDeleteOfMessage, UpdatePromptForConfirmPermanentDeleteOfMessageSource);

        return Task.CompletedTask;
    }

    /// <summary>
    /// Writes the tracker's current value into IGeneralSettings through the repository's Write
    /// callback. The context and token are ignored.
    /// </summary>
    private Task UpdatePerformIsDefaultMailClientCheckOnStartupSource(object? context, CancellationToken cancellationToken)
    {
        applicationSettingsRepository.Write<IGeneralSettings>(generalSettings =>
        {
            generalSettings.PerformIsDefaultMailClientCheckOnStartup = performIsDefaultMailClientCheckOnStartup.Value;
        });

        return Task.CompletedTask;
    }

    private Task UpdatePromptForConfirmPermanentDeleteOfMessageSource(object? context, CancellationToken cancellationToken)
    {
        applicationSettingsRepository.Write<IGeneralSettings>(generalSettings =>
        {
            generalSettings.PromptForConfirmPermanentDeleteOfMessage = promptForConfirmPermanentDeleteOfMessage.Value;
        });

        return Task.CompletedTask;
    }

    /// <summary>
    /// This page has no rules, so it always reports valid.
    /// </summary>
    public Task<bool> ValidateAsync(CancellationToken cancellationToken)
    {
        return Task.FromResult(true);
    }

    /// <summary>
    /// Runs the write-back callbacks that LoadAsync registered with the SourceUpdater.
    /// </summary>
    public Task UpdateSourceAsync(object? context, CancellationToken cancellationToken)
    {
        return sourceUpdater.UpdateSourceAsync(context, cancellationToken);
    }
}
