/*
 * Hosts the per-account settings dialog. The constructor builds a list of setting categories:
 * General always comes first, followed by at most one protocol page chosen from the account's mail
 * account type. Each category gets its page view model from a factory lambda. Changing
 * CurrentSettingsCategory deactivates the old page and activates the new one. Saving first
 * validates every page whose view model has been created, then writes those pages back and closes
 * the dialog. The class also acts as IAccountSettingsContext for the protocol pages, which receive
 * it from their factories and use it to raise help, certificate and notification dialogs. A single
 * CancellationTokenSource is shared by activation, validation and saving, and it is cancelled on
 * Cancel or Dispose.
 */
using QuareFen;
using QuareFen.Presentation.Settings;
using QuareFen.Wpf.Dialogs;
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Framework;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core;
using OfficeSuite.Organizer.App.ViewModels.AccountSettings;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Wpf.Actions;
using Prism.Commands;
using Prism.Mvvm;
using System.Collections.ObjectModel;

namespace OfficeSuite.Organizer.App.ViewModels.FileMenu;

public class AccountSettingsViewModel : BindableBase, IDisposable, IAccountSettingsContext
{
    private readonly ILogger logger;
    private bool disposedValue;
    /// <summary>
    /// There is one token source for the view model's whole lifetime, and it is never replaced
    /// after being cancelled.
    /// </summary>
    private CancellationTokenSource cancellationTokenSource = new();
    /// <summary>
    /// The save command's CanExecute reads this flag, so a second save cannot start while one is
    /// running.
    /// </summary>
    private bool saveChangesInProgress;
    private readonly Account account;
    private bool isValid = false;
    private SettingsCategoryDefinition<AccountSettingsCategory>? currentSettingsCategory;
    private ObservableCollection<SettingsCategoryDefinition<AccountSettingsCategory>> categories;

    public InteractionRequest<Notification, MessageBoxResult> NotificationDialogInteraction { get; } = new ();
    public InteractionRequest<Notification, MessageBoxResult> ErrorDialogInteraction { get; } = new ();
    public InteractionRequest<Notification, CheckboxMessageBoxDialogResult> ConfirmationCertificateInteraction { get; } = new ();
    public InteractionRequest<Notification, HelpDialogResult> HelpInteraction { get; } = new ();
    public InteractionRequest CloseInteraction { get; } = new ();

    public AccountSettingsViewModel(
        ILogger logger,
        IMailApplication mailApplication,
        Account account,
        Func<Account, IAccountSettingsContext, ExchangeSettingsViewModel> exchangeSettingsViewModelFactory,
        Func<Account, IAccountSettingsContext, GraphSettingsViewModel> graphSettingsViewModelFactory,
        Func<Account, GeneralSettingsViewModel> generalSettingsViewModelFactory,
        Func<Account, IAccountSettingsContext, ImapPop3SmtpConnectionSettingsViewModel> imapPop3SmtpConnectionSettingsViewModelFactory)
    {
        this.logger = logger;
        this.account = account;

        IMailAccount mailAccount = mailApplication.GetMailAccount(account);
        IMailAccountSettings settings = mailAccount.Settings;

        // The async save runs fire-and-forget, and Forget(logger) handles any fault it raises.
        SaveChangesCommand = new DelegateCommand(
            () => OnSaveChangesCommandExecutedAsync().Forget(logger),
            () => !saveChangesInProgress);

        CancelChangesCommand = new DelegateCommand(
            OnCancelCommandExecuted);

        Categories = new ObservableCollection<SettingsCategoryDefinition<AccountSettingsCategory>>
        {
            new SettingsCategoryDefinition<AccountSettingsCategory>(AccountSettingsCategory.General, () => generalSettingsViewModelFactory(account))
        };

        // IMAP and POP3 share the IMAP/POP3/SMTP page. Account types not listed here get
        // only the General page.
        if (mailAccount.MailAccountType is MailAccountType.Imap or MailAccountType.Pop3)
        {
            Categories.Add(new SettingsCategoryDefinition<AccountSettingsCategory>(AccountSettingsCategory.ImapPop3SmtpConnection, () => imapPop3SmtpConnectionSettingsViewModelFactory(account, this)));
        }
        else if (mailAccount.MailAccountType == MailAccountType.Exchange)
        {
            Categories.Add(new SettingsCategoryDefinition<AccountSettingsCategory>(AccountSettingsCategory.Exchange, () => exchangeSettingsViewModelFactory(account, this)));
        }
        else if (mailAccount.MailAccountType == MailAccountType.Graph)
        {
            Categories.Add(new SettingsCategoryDefinition<AccountSettingsCategory>(AccountSettingsCategory.Graph, () => graphSettingsViewModelFactory(account, this)));
        }

        // Selecting the first category, which is General, goes through the setter. Since there is
        // no previous category, this only starts General's activation.
        CurrentSettingsCategory = Categories.FirstOrDefault();
    }

    public bool IsValid
    {
        get => isValid;
        set => SetProperty(ref isValid, value);
    }

    public SettingsCategoryDefinition<AccountSettingsCategory>? CurrentSettingsCategory
    {
        get => currentSettingsCategory;
        set
        {
            SettingsCategoryDefinition<AccountSettingsCategory>? old = currentSettingsCategory;
            // SetProperty returns false when the same category is selected again, so that case
            // triggers no reactivation.
            if (SetProperty(ref currentSettingsCategory, value))
            {
                ActivateDeactivateSettingsCategoryAsync(old, currentSettingsCategory, cancellationTokenSource.Token).Forget(logger);
            }
        }
    }

    /// <summary>
    /// Deactivating the old page and activating the new one run at the same time. The method awaits
    /// both together, so neither waits for the other.
    /// </summary>
    private async Task ActivateDeactivateSettingsCategoryAsync(SettingsCategoryDefinition<AccountSettingsCategory>? old, SettingsCategoryDefinition<AccountSettingsCategory>? _new, CancellationToken cancellationToken)
    {
        var oldDeactivateTask = Task.CompletedTask;
        if (old is not null)
        {
            oldDeactivateTask = old.DeactivateAsync(cancellationToken);
        }

        var newActivateTask = _new!.ActivateAsync(cancellationToken);

        await Task.WhenAll(newActivateTask, oldDeactivateTask);
    }

    public ObservableCollection<SettingsCategoryDefinition<AccountSettingsCategory>> Categories
    {
        get => categories;
        set => SetProperty(ref categories, value);
    }

    /// <summary>
    /// Cancelling first aborts any pending activation, validation or save, then asks the view to
    /// close. The source stays cancelled afterwards.
    /// </summary>
    private void OnCancelCommandExecuted()
    {
        cancellationTokenSource.Cancel();
        CloseInteraction?.RaiseAsync();
    }

    /// <summary>
    /// Only pages whose view model has been created are touched. Each of those view models must
    /// derive from ValidationSettingsViewModelBase, or the cast throws.
    /// </summary>
    private void SetIsEnabledOnSettingsPages(bool isEnabled)
    {
        foreach (SettingsCategoryDefinition<AccountSettingsCategory> category in categories)
        {
            if (category.IsViewModelCreated)
            {
                ((ValidationSettingsViewModelBase)category.ViewModel!).IsEnabled = isEnabled;
            }
        }
    }

    /// <summary>
    /// The method disables the command and the pages, validates the created pages in order and
    /// stops at the first invalid one. If all pass, it writes every created page back with a null
    /// context and then closes. For example, if General passes but Exchange fails, the dialog
    /// switches to Exchange, IsValid becomes false, nothing is written and the dialog stays open.
    /// If no page view model was created yet, isValid stays false and nothing is saved.
    /// </summary>
    private async Task OnSaveChangesCommandExecutedAsync()
    {
        saveChangesInProgress = true;
        SaveChangesCommand?.RaiseCanExecuteChanged();
        bool errorSaving = false;
        try
        {
            // This local shadows the field and ends up holding the result of the last page
            // validated.
            bool isValid = false;
            SetIsEnabledOnSettingsPages(isEnabled: false);

            foreach (SettingsCategoryDefinition<AccountSettingsCategory> category in categories)
            {
                if (category.IsViewModelCreated)
                {
                    isValid = await category.ViewModel!.ValidateAsync(cancellationTokenSource.Token);
                    if (!isValid)
                    {
                        // Switching to the failing page shows its errors, and the pages after it
                        // are not validated.
                        CurrentSettingsCategory = category;
                        break;
                    }
                }
            }

            IsValid = isValid;
            if (IsValid)
            {
                foreach (SettingsCategoryDefinition<AccountSettingsCategory> category in categories)
                {
                    if (category.IsViewModelCreated)
                    {
                        // An exception from one page stops the remaining pages from being written,
                        // and the catch below handles it.
                        await category.ViewModel!.UpdateSourceAsync(null, cancellationTokenSource.Token);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            logger.LogError(ex);
            errorSaving = true;
        }
        finally
        {
            // This runs even after an exception, so the pages and the save command are always
            // enabled again.
            SetIsEnabledOnSettingsPages(isEnabled: true);
            saveChangesInProgress = false;
            SaveChangesCommand?.RaiseCanExecuteChanged();
        }

        if (errorSaving)
        {
            // If the failure happened while writing pages, IsValid is already true, so the dialog
            // closes after this notice.
            await NotificationDialogInteraction.RaiseAsync(new Notification("Error has occured", "Error has occured while saving changes"));
        }

        if (IsValid)
        {
            await CloseInteraction.RaiseAsync();
        }
    }

    public DelegateCommand? SaveChangesCommand { get; set; }

    public DelegateCommand? CancelChangesCommand { get; set; }

    /// <summary>
    /// Follows the standard dispose pattern. The first call cancels and disposes the token source,
    /// and later calls do nothing because disposedValue is set.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!disposedValue)
        {
            if (disposing)
            {
                cancellationTokenSource?.Cancel();
                cancellationTokenSource?.Dispose();
                cancellationTokenSource = null!;
            }

            disposedValue = true;
        }
    }

    public void Dispose()
    {
        Dispose(disposing: true);
    }

    /// <summary>
    /// These context members forward to the interaction requests, so protocol pages can open
    /// dialogs through the view bound to this view model.
    /// </summary>
    public Task<HelpDialogResult> RaiseHelpInteractionRequest(Notification notification)
    {
        return HelpInteraction.RaiseAsync(notification);
    }

    public Task<CheckboxMessageBoxDialogResult> RaiseAcceptInvalidCertificateConfirmationRequest(Notification notification)
    {
        return ConfirmationCertificateInteraction.RaiseAsync(notification);
    }

    public Task<MessageBoxResult> RaiseNotificationDialogInteraction(Notification notification)
    {
        return NotificationDialogInteraction.RaiseAsync(notification);
    }
}
