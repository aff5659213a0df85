/*
 * Coordinates the signature manager screen. SelectSignatureViewModel holds the list and the
 * current selection, SignatureEditorViewModel shows and edits the content, and
 * CurrentUserViewModel decides whether editing is allowed. When the selection changes, a binding
 * first saves the editor content of the previous signature (asking the user first) and then loads
 * the new one. lastSelectedSignature records which signature the editor content belongs to.
 * Editing is enabled only for a selected, editable signature and a Premium user, and this is
 * re-checked on each selection change and on each subscription change.
 */
using QuareFen.Core.Contracts.Interfaces;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Wpf.Bindings;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.ViewModels;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace OfficeSuite.Mail.Wpf.ViewModels.SignatureManager
{
    public class AccountSignaturesViewModel : BindableBase
    {
        private readonly OfficeSuite.Framework.ILogger logger;
        private readonly ISignatureService signatureService;
        private readonly List<IBinding> bindings = new();
        private SignatureEditorViewModel signatureEditorViewModel;
        private SelectSignatureViewModel selectSignatureViewModel;
        private SignatureViewModel lastSelectedSignature;

        public AccountSignaturesViewModel(
                OfficeSuite.Framework.ILogger logger,
                CurrentUserViewModel currentUserViewModel,
                SignatureEditorViewModel signatureEditorViewModel,
                SelectSignatureViewModel selectSignatureViewModel,
                ISignatureService signatureService)
        {
            this.logger = logger;
            CurrentUserViewModel = currentUserViewModel;
            SignatureEditorViewModel = signatureEditorViewModel;
            SelectSignatureViewModel = selectSignatureViewModel;
            this.signatureService = signatureService;

            SaveChangesCommand = new DelegateCommand(SaveChangesExecuted);
            // The command can execute only for Premium users, and SaveSignatureExecuted checks
            // IsPremium again before saving.
            SaveSignatureCommand = new DelegateCommand(SaveSignatureExecuted, () => CurrentUserViewModel.IsPremium)
            {
                IsActive = true
            };
            LoadSelectedSignatureCommand = new DelegateCommand(() => SelectSignatureContent(SelectSignatureViewModel.SelectedSignature));
            EvaluateEnableDisableEdit();
            currentUserViewModel.SubscriptionTypeChanged += CurrentUser_SubscriptionTypeChanged;

            // The save starts while lastSelectedSignature still names the previous signature, and
            // only then is the editor switched to the new one. The binding is kept in the bindings
            // list.
            bindings.Add(SelectSignatureViewModel.BindProperty(m => m.SelectedSignature).ToCommand(s =>
            {
                SaveContentChanges(true);
                SelectSignatureContent(s);
            }));

            // Loads the initial selection and records it as the signature the editor holds. No
            // save is tried at construction.
            SelectSignatureContent(SelectSignatureViewModel.SelectedSignature);
            lastSelectedSignature = SelectSignatureViewModel.SelectedSignature;
        }

        private void CurrentUser_SubscriptionTypeChanged(object sender, SubscriptionTypeChangedEventArgs args)
        {
            EvaluateEnableDisableEdit();
        }

        private void EvaluateEnableDisableEdit()
        {
            // Without editor interactions attached, nothing is toggled and CanEditContent keeps
            // its current value.
            if (SignatureEditorViewModel.SignatureEditorInteractions != null)
            {
                if (SelectSignatureViewModel.SelectedSignature != null && SelectSignatureViewModel.SelectedSignature.CanEdit && CurrentUserViewModel.IsPremium)
                {
                    SignatureEditorViewModel.SignatureEditorInteractions.EnableEdit();
                    SignatureEditorViewModel.CanEditContent = true;
                }
                else
                {
                    SignatureEditorViewModel.SignatureEditorInteractions.DisableEdit();
                    SignatureEditorViewModel.CanEditContent = false;
                }
            }
        }

        private void SaveChangesExecuted()
        {
            // Saves list-level changes first, then the editor content without asking the user.
            SelectSignatureViewModel.SaveChanges();
            SaveContentChanges(false);
        }

        public ICommand SaveChangesCommand { get; }
        public ICommand SaveSignatureCommand { get; }
        public ICommand LoadSelectedSignatureCommand { get; }

        private void SaveSignatureExecuted()
        {
            if (CurrentUserViewModel.IsPremium)
            {
                SaveContentChanges(false);
            }
        }

        public CurrentUserViewModel CurrentUserViewModel { get; }

        public SignatureEditorViewModel SignatureEditorViewModel
        {
            get => signatureEditorViewModel;
            set => SetProperty(ref signatureEditorViewModel, value);
        }

        public SelectSignatureViewModel SelectSignatureViewModel
        {
            get => selectSignatureViewModel;
            set => SetProperty(ref selectSignatureViewModel, value);
        }

        public void SaveContentChanges(bool requireConfirmation)
        {
            // Starts the async save without awaiting it, via Forget(logger).
            SaveContentChangesAsync(requireConfirmation)
                .Forget(logger);
        }

        public async Task SaveContentChangesAsync(bool requireConfirmation)
        {
            SignatureViewModel currentlySelectedSignature = SelectSignatureViewModel.SelectedSignature;
            // Nothing is saved if there was no previous selection or if that signature is no
            // longer in the list. lastSelectedSignature still moves on at the end.
            if (lastSelectedSignature != null && SelectSignatureViewModel.Signatures.Contains(lastSelectedSignature))
            {
                SignatureEditorViewModel?.SignatureEditorInteractions.TurnCodeViewOff();
                DateTime? lastChangeDate = SignatureEditorViewModel?.SignatureEditorInteractions.GetLastChangeDate();
                // A null last-change date is treated as no unsaved edits, so nothing is written.
                if (lastChangeDate != null)
                {
                    bool allowSave = true;

                    if (requireConfirmation)
                    {
                        allowSave = await SelectSignatureViewModel.ConfirmSaveContent();
                    }

                    if (allowSave)
                    {
                        string signatureContent = SignatureEditorViewModel?.ContentProvider.GetContent();
                        // Content is stored under the id of the signature the editor was showing,
                        // not the id of the current selection.
                        signatureService.UpdateContent(lastSelectedSignature.Id, signatureContent);
                        SignatureEditorViewModel.SignatureEditorInteractions.ResetState();
                    }
                }
            }

            // Runs on every path, including a declined confirmation, so the next save refers to
            // the current selection.
            lastSelectedSignature = currentlySelectedSignature;
        }

        private void SelectSignatureContent(SignatureViewModel signature)
        {
            // With no selection, 0 is passed to the editor.
            SignatureEditorViewModel.SignatureEditorInteractions?.SetSignature(signature?.Id ?? 0);
            EvaluateEnableDisableEdit();
        }
    }
}
