/*
 * Backs the signature selection screen. It loads stored signatures from the signature service into
 * view-model lists and builds one per-account signature assignment for each non-local,
 * non-temporary mail account. It also exposes commands to create, rename and delete signatures.
 * The current user's premium status decides whether those commands act or raise the locked-premium
 * dialog, and a subscription change rebuilds every list. Deleting moves the selection and
 * reassigns account slots that pointed at the removed entry, while SaveChanges persists the
 * account assignments; confirmation dialogs go through interaction requests and count as accepted
 * only on Yes.
 */
using OfficeSuite.Framework;
using OfficeSuite.Mail.Core;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Storage.Entities;
using OfficeSuite.Organizer.Storage.Enums;
using OfficeSuite.Organizer.Wpf.ViewModels;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Data;
using Account = OfficeSuite.Organizer.Common.Data.Account;
using static OfficeSuite.Localization.Resources.OfficeStrings;

namespace OfficeSuite.Mail.Wpf.ViewModels.SignatureManager;

public class SelectSignatureViewModel : BindableBase
{
    private readonly ILogger logger;
    private readonly IMailApplication application;
    private readonly ISignatureService signatureService;
    private readonly Func<Account, AccountSignatureViewModel> accountSignatureViewModelFactory;
    private SignatureViewModel? selectedSignature;
    private AccountSignatureViewModel? accountSignature;
    private const string AutogenerateSignatureNameTemplate = "Signature {0}";

    /// <summary>
    /// Raised when the selected signature should enter edit mode: on rename, and right after a new
    /// signature is created, both only for premium users.
    /// </summary>
    public event EventHandler<EventArgs>? BeginEdit;

    /// <summary>
    /// Holds a single "none" entry followed by the live Signatures collection, rebuilt by
    /// PopulateSignatureDropdowns.
    /// </summary>
    public CompositeCollection SignaturesForSelection { get; } = new();

    public QuareFen.Wpf.InteractionRequest.InteractionRequest<LockedPremiumFeature> ShowPremiumDialog { get; } = new();

    public QuareFen.Wpf.InteractionRequest.InteractionRequest<QuareFen.Wpf.InteractionRequest.Notification, QuareFen.Wpf.Dialogs.MessageBoxResult> ConfirmSaveSignatureContentInteraction { get; } = new();

    public QuareFen.Wpf.InteractionRequest.InteractionRequest<QuareFen.Wpf.InteractionRequest.Notification, QuareFen.Wpf.Dialogs.MessageBoxResult> ConfirmDeleteSignatureInteraction { get; } = new();

    /// <summary>
    /// System signatures come first, then user-defined ones, so the first entry is a system
    /// signature whenever one exists.
    /// </summary>
    public ObservableCollection<SignatureViewModel> Signatures { get; } = new();

    public ObservableCollection<AccountSignatureViewModel> AccountSignatures { get; } = [];

    /// <summary>
    /// Only system signatures; its first element is treated as the default wherever a fallback id
    /// is needed.
    /// </summary>
    public ObservableCollection<SignatureViewModel> SystemSignatures { get; } = new();

    public SelectSignatureViewModel(ILogger logger, CurrentUserViewModel currentUserViewModel, IMailApplication application, ISignatureService signatureService, Func<Account, AccountSignatureViewModel> accountSignatureViewModelFactory)
    {
        this.logger = logger;
        CurrentUserViewModel = currentUserViewModel;
        this.application = application;
        CurrentUserViewModel.SubscriptionTypeChanged += CurrentUserViewModel_SubscriptionTypeChanged;
        this.signatureService = signatureService;
        this.accountSignatureViewModelFactory = accountSignatureViewModelFactory;

        // The lists are filled before the commands exist, which is why the SelectedSignature
        // setter uses null-conditional calls on them.
        PopulateSignatureDropdowns();
        SelectedSignature = Signatures.FirstOrDefault();
        NewSignatureCommand = new DelegateCommand(OnNewSignatureCommandExecuted);
        // Delete can execute only when the command parameter is not null.
        DeleteSignatureCommand = new DelegateCommand<SignatureViewModel>(OnDeleteSignatureCommandExecuted, (signature) => signature is not null) { IsActive = true };
        // Rename is enabled only for a selected user-defined signature; system signatures report
        // CanEdit false.
        RenameSignatureCommand = new DelegateCommand(OnRenameSignatureCommandExecuted, () => SelectedSignature is not null && SelectedSignature.CanEdit);
    }

    private void OnRenameSignatureCommandExecuted()
    {
        if(CurrentUserViewModel.IsPremium)
        {
            BeginEdit?.Invoke(this, EventArgs.Empty);
        }
        else
        {
            ShowPremiumDialog.RaiseAsync(new LockedPremiumFeature { FeatureId = "Add Custom Signature" }).Forget(logger);
        }
    }

    private void PopulateSignatureDropdowns()
    {
        // All four collections are cleared first, so repeated calls after a subscription change
        // never duplicate entries.
        AccountSignatures.Clear();
        Signatures.Clear();
        SystemSignatures.Clear();
        SignaturesForSelection.Clear();

        var signaturesList = signatureService
            .GetAll()
            .Select(x => new SignatureViewModel(x.Id, x.Name, x.Type, signatureService))
            .ToList();

        if(CurrentUserViewModel.IsPremium)
        {
            // Premium users do not see entries flagged Deleted; for other users they stay in the
            // list.
            signaturesList = [.. signaturesList.Where(x => !x.IsDeleted)];
        }
        // Both sequences are lazy filters over the same list, and a signature carrying both flags
        // would appear in each.
        var mobileSignatures = signaturesList.Where(x => x.Flags.HasFlag(SignatureFlags.UserDefined));
        var systemSignatures = signaturesList.Where(x => x.Flags.HasFlag(SignatureFlags.SystemDefault));

        var systemDefaultSignature = systemSignatures.FirstOrDefault();
        // With no system signature the fallback id is 0, and that 0 is what non-premium accounts
        // get assigned below.
        var systemDefaultSignatureId = systemDefaultSignature?.Id ?? 0;

        foreach(var account in application.GetAccounts<IMailAccount>())
        {
            // Local and temporary accounts get no signature assignment at all.
            if(!account.IsLocal && !account.IsTemp)
            {
                var accountSignature = accountSignatureViewModelFactory(account.Account);

                // Non-premium users have all three slots (new, reply, forward) forced to the
                // system default, whatever was stored.
                if(!CurrentUserViewModel.IsPremium)
                {
                    accountSignature.NewMailSignatureId = systemDefaultSignatureId;
                    accountSignature.ReplyMailSignatureId = systemDefaultSignatureId;
                    accountSignature.ForwardMailSignatureId = systemDefaultSignatureId;
                }

                AccountSignatures.Add(accountSignature);
            }
        }

        Signatures.AddRange(systemSignatures);
        Signatures.AddRange(mobileSignatures);

        SystemSignatures.AddRange(systemSignatures);
        var noneDropDown = new NullSignatureViewModel();
        // The "none" entry is wrapped in a one-element array so it always precedes the signatures.
        // Signatures is passed as the collection itself, so later adds and removes show up in the
        // dropdown.
        SignaturesForSelection.Add(new CollectionContainer { Collection = new[] { noneDropDown } });
        SignaturesForSelection.Add(new CollectionContainer { Collection = Signatures });

    }

    /// <summary>
    /// Premium status changes what the lists contain and what the commands allow, so everything is
    /// rebuilt and CanExecute is re-queried.
    /// </summary>
    private void CurrentUserViewModel_SubscriptionTypeChanged(object? sender, SubscriptionTypeChangedEventArgs e)
    {
        PopulateSignatureDropdowns();
        ((DelegateCommandBase)NewSignatureCommand).RaiseCanExecuteChanged();
        DeleteSignatureCommand.RaiseCanExecuteChanged();
        RenameSignatureCommand.RaiseCanExecuteChanged();
    }

    /// <summary>
    /// A null account selects the first assignment. An account with no matching assignment leaves
    /// the current AccountSignature unchanged.
    /// </summary>
    public void SelectAccountSignature(Account account)
    {
        if(account != null)
        {
            var accountSignature = AccountSignatures.FirstOrDefault(acs => acs.Account == account);
            if(accountSignature is not null)
            {
                AccountSignature = accountSignature;
            }
        }
        else
        {
            AccountSignature = AccountSignatures.FirstOrDefault();
        }
    }

    public SignatureViewModel? SelectedSignature
    {
        get => selectedSignature;
        set
        {
            // SetProperty returns true only on a real change, so the commands re-query CanExecute
            // only then.
            if(SetProperty(ref selectedSignature, value))
            {
                DeleteSignatureCommand?.RaiseCanExecuteChanged();
                RenameSignatureCommand?.RaiseCanExecuteChanged();
            }
        }
    }

    public AccountSignatureViewModel? AccountSignature
    {
        get => accountSignature;
        set => SetProperty(ref accountSignature, value);
    }

    public System.Windows.Input.ICommand NewSignatureCommand { get; }

    /// <summary>
    /// Creates a user-defined signature with a generated unique name and empty content. It selects
    /// the new signature and immediately raises BeginEdit so it can be renamed.
    /// </summary>
    private void OnNewSignatureCommandExecuted()
    {
        if(CurrentUserViewModel.IsPremium)
        {
            var signature = new Signature
            {
                Name = GenerateName(),
                Type = SignatureFlags.UserDefined,
                Content = string.Empty,
            };
            signatureService.Insert(signature);
            var viewModel = new SignatureViewModel(signature.Id, signature.Name, signature.Type, signatureService);
            // Adding to Signatures also makes the new entry appear in SignaturesForSelection
            // through its container.
            Signatures.Add(viewModel);
            SelectedSignature = viewModel;
            BeginEdit?.Invoke(this, EventArgs.Empty);
        }
        else
        {
            ShowPremiumDialog.RaiseAsync(new LockedPremiumFeature { FeatureId = "Add Custom Signature" })
                .Forget(logger);
        }
        DeleteSignatureCommand.RaiseCanExecuteChanged();
        RenameSignatureCommand.RaiseCanExecuteChanged();
    }

    public DelegateCommand<SignatureViewModel> DeleteSignatureCommand { get; }

    public DelegateCommand RenameSignatureCommand { get; }

    public CurrentUserViewModel CurrentUserViewModel { get; }

    /// <summary>
    /// The async work runs without being awaited; failures are handed to Forget together with the
    /// logger.
    /// </summary>
    private void OnDeleteSignatureCommandExecuted(SignatureViewModel? signature)
    {
        OnDeleteSignatureCommandExecutedAsync(signature).Forget(logger);
    }

    private async Task OnDeleteSignatureCommandExecutedAsync(SignatureViewModel? signature)
    {
        if(CurrentUserViewModel.IsPremium)
        {

            if(signature != null)
            {
                var systemDefaultSignature = SystemSignatures.FirstOrDefault();
                var defaultSignatureId = systemDefaultSignature?.Id ?? 0;
                // The signature counts as the default when its id equals the first system
                // signature's id, and this picks the warning text shown.
                var isSystemDefaultSignature = signature.Id == defaultSignatureId;

                if(await ConfirmDeleteSignature(isSystemDefaultSignature))
                {
                    var selectedSignatureViewModel = signature;
                    // The index is captured before removal so the neighbour can be selected.
                    // Deleting index 2 of 3 leaves 2 items, and 2 > 1 clamps to index 1. Deleting
                    // the only item gives ElementAtOrDefault(-1), which yields null.
                    var index = Signatures.IndexOf(selectedSignatureViewModel);
                    signatureService.Delete(selectedSignatureViewModel.Id);
                    Signatures.Remove(selectedSignatureViewModel);
                    // If the removed entry was the default, the next system signature (or id 0)
                    // becomes the fallback used below.
                    SystemSignatures.Remove(selectedSignatureViewModel);
                    SelectedSignature = Signatures.ElementAtOrDefault(index > Signatures.Count - 1 ? Signatures.Count - 1 : index);
                    UpdateAccountSignaturesAfterSignatureRemoved(selectedSignatureViewModel);
                }
            }
        }
        else
        {
            ShowPremiumDialog.RaiseAsync(new LockedPremiumFeature { FeatureId = "Add Custom Signature" })
                .Forget(logger);
        }
        DeleteSignatureCommand.RaiseCanExecuteChanged();
        RenameSignatureCommand.RaiseCanExecuteChanged();
    }

    public void SaveChanges()
    {
        foreach(var accountSignature in AccountSignatures)
        {
            accountSignature.Save();
        }
    }

    /// <summary>
    /// Every account slot holding the removed id is reset to the current default, which is read
    /// after the removal. Each slot is saved immediately rather than waiting for SaveChanges.
    /// </summary>
    private void UpdateAccountSignaturesAfterSignatureRemoved(SignatureViewModel removedSignature)
    {
        var systemDefaultSignatureId = SystemSignatures.FirstOrDefault()?.Id ?? 0;
        foreach(var account in AccountSignatures)
        {
            if(account.NewMailSignatureId == removedSignature.Id || !CurrentUserViewModel.IsPremium)
            {
                account.NewMailSignatureId = systemDefaultSignatureId;
                account.SaveNewMailSignatureId();
            }
            if(account.ReplyMailSignatureId == removedSignature.Id || !CurrentUserViewModel.IsPremium)
            {
                account.ReplyMailSignatureId = systemDefaultSignatureId;
                account.SaveReplySignatureId();
            }
            if(account.ForwardMailSignatureId == removedSignature.Id || !CurrentUserViewModel.IsPremium)
            {
                account.ForwardMailSignatureId = systemDefaultSignatureId;
                account.SaveForwardSignatureId();
            }
        }
    }

    public async Task<bool> ConfirmSaveContent()
    {
        var notification = new QuareFen.Wpf.InteractionRequest.Notification(OSM_Mail_Signatures_ConfirmSaveDialogTitle, OSM_Mail_Signatures_ConfirmSaveDialogMessage);
        var result = await ConfirmSaveSignatureContentInteraction.RaiseAsync(notification);

        // Any result other than Yes, including closing the dialog, counts as no.
        return result == QuareFen.Wpf.Dialogs.MessageBoxResult.Yes;
    }

    public async Task<bool> ConfirmDeleteSignature(bool isSystemDefaultSignature)
    {
        var notification = new QuareFen.Wpf.InteractionRequest.Notification(
            OSM_Mail_Signatures_ConfirmDeleteDialogTitle,
            !isSystemDefaultSignature ? OSM_Mail_Signatures_ConfirmDeleteDialogMessage : OSM_Mail_Signatures_ConfirmDeleteDefaultSignatureDialogMessage
        );
        var result = await ConfirmDeleteSignatureInteraction.RaiseAsync(notification);

        return result == QuareFen.Wpf.Dialogs.MessageBoxResult.Yes;
    }

    /// <summary>
    /// Counts up from 1 until no entry in Signatures has that exact name (case-sensitive). With
    /// "New Signature 1" and "New Signature 2" present, it returns "New Signature 3".
    /// </summary>
    public string GenerateName()
    {
        var i = 1;
        string newName;
        do
        {
            newName = $"New Signature {i}";
            i++;
        } while(Signatures.Any(s => s.Name == newName));
        return newName;
    }
}
