/*
 * Base view model for a name-entry dialog, in which the Name setter validates each edit and the OK
 * command is enabled only while the last name passed and IsBusy is false. A subclass supplies the
 * validator, and its own target state, when the dialog opens, then overrides Confirm to do the
 * real work with GetTrimmedName and close with its own result. Until a validator is set, every
 * name counts as invalid.
 */
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Localization.Resources;
using QuareFen.Presentation.FileNames;
using MiraLor.DialogServices;
using MiraLor.DialogServices.Parameters;
using MiraLor.DialogServices.Results;
using Prism.Commands;
using System;
using System.Windows.Input;

namespace MiraLor.Controls.Dialogs.ViewModels
{
    public class ManageFileViewModelBase : DialogAware
    {
        #region Fields

        protected string name;

        protected string rootDirectory;

        protected INameValidation validator;
        private bool isValidName;
        private string invalidMessage;

        private bool isBusy;

        #endregion

        #region Properties

        public ManageFileViewModelBase()
        {
            // ObservesProperty re-queries CanExecuteConfirm whenever Name or IsBusy raises a
            // change, so OK turns on and off without manual RaiseCanExecuteChanged calls.
            OkCommand = new DelegateCommand(Confirm, CanExecuteConfirm)
                .ObservesProperty(() => Name)
                .ObservesProperty(() => IsBusy);
            CancelCommand = new DelegateCommand(Close);
        }

        public ICommand OkCommand { get; }

        public ICommand CancelCommand { get; }

        public bool IsBusy
        {
            get => isBusy;
            protected set => SetProperty(ref isBusy, value);
        }

        public string Name
        {
            get => name;
            set
            {
                // Validation runs on every edit before the change is raised, so isValidName and
                // InvalidMessage always reflect the latest text.
                ValidateName(value);
                SetProperty(ref name, value);
            }
        }

        public string InvalidMessage
        {
            get => invalidMessage;
            set => SetProperty(ref invalidMessage, value);
        }

        #endregion

        #region Handle collaboration

        /// <summary>
        /// Through OkCommand, Confirm runs only after validation passed, so Name is not blank when
        /// this is called from there.
        /// </summary>
        protected string GetTrimmedName() => Name.Trim();

        protected virtual void Close()
        {
            // Cancel
            RaiseRequestClose(null);
        }

        protected virtual void Confirm()
        {
            // Validated
            RaiseRequestClose(null);
        }

        #endregion

        #region Validation

        /// <summary>
        /// Checks run in order: a blank name or a missing validator gives invalid with no message,
        /// then illegal characters, then an existing name. For example, "  Docs " is trimmed to
        /// "Docs"; if it is legal but already present, the already-exists message shows and OK
        /// stays disabled.
        /// </summary>
        private void ValidateName(string newName)
        {
            if (string.IsNullOrWhiteSpace(newName) || validator is null)
            {
                isValidName = false;
                InvalidMessage = null;
                return;
            }

            newName = newName.Trim();
            if (validator.IsLegal(newName))
            {
                if (validator.Exist(newName))
                {
                    InvalidMessage = SharedStrings.FileOrFolderAlreadyExistMessage;
                    isValidName = false;
                    return;
                }

                isValidName = true;
                InvalidMessage = null;
                return;
            }

            InvalidMessage = SharedStrings.FileNameNotValidMessage;
            isValidName = false;
        }

        private bool CanExecuteConfirm()
        {
            return isValidName && !IsBusy;
        }

        #endregion
    }
}
