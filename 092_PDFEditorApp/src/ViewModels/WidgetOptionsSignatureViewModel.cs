/*
 * Edits the lock-on-sign settings of a signature widget stored in the shared WidgetEditView:
 * whether signing marks fields read-only, which lock action applies, and which named fields it
 * covers. Init copies the view's state into backing fields without saving. After that, each setter
 * writes straight back to the view and calls the base SaveChanges. In the view,
 * FieldsLockAction.Invalid stands for "not marked read-only", while the local lockAction keeps the
 * last chosen action so it can be restored.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

using PDF;
using PDF.Controls.Annotations;
using PDFEditorApp.Dialogs;
using PDFEditorApp.Dialogs.Parameters;
using PDFEditorApp.Dialogs.Results;
using Prism.Commands;

namespace PDFEditorApp.ViewModels
{
    public class WidgetOptionsSignatureViewModel : WidgetOptionsBase
    {
        #region Fields

        private bool isMarkAsReadonly;
     
        /// <summary>
        /// Kept even while IsMarkAsReadonly is false, so switching the option back on restores this
        /// action instead of the view's Invalid.
        /// </summary>
        private FieldsLockAction lockAction;
        private ObservableCollection<string> lockFieldNames;

        #endregion

        public WidgetOptionsSignatureViewModel(WidgetEditView widgetEditView) : base(widgetEditView)
        {
            lockFieldNames = new();

            SelectLockFieldsCommand = new DelegateCommand(SelectLockFields);
        }

        /// <summary>
        /// Opens the field picker with every form field name the view reports, preselecting the
        /// names currently stored in the view. A cancelled dialog, or a result of another type,
        /// changes nothing.
        /// </summary>
        private void SelectLockFields()
        {
            var dialogService = new PdfEditorDialogService();
            var selectedNames = widgetEditView.LockFieldNames.ToList();
            var parameters = new SelectFormFieldsDialogParameters(widgetEditView.GetFormFieldNames().ToList(), selectedNames);

            dialogService.ShowSelectFormFieldsDialog(parameters, x =>
            {
                if (x is SelectFormFieldsResult r && !r.IsCancelled)
                {
                    // Clearing first makes the dialog's selection replace the displayed list
                    // instead of extending it.
                    lockFieldNames.Clear();
                    lockFieldNames.AddRange(r.SelectedFields);

                    widgetEditView.SetLockOnSignFieldNames(r.SelectedFields);

                    SaveChanges();
                }
            });
        }

        #region Properties

        /// <summary>
        /// Picking fields only applies when signing locks a subset, so it is unavailable while the
        /// option is off or the action is All.
        /// </summary>
        public bool IsSelectFieldsAvailable => isMarkAsReadonly && lockAction != FieldsLockAction.All;
        public ObservableCollection<string> LockFieldNames => lockFieldNames;

        public DelegateCommand SelectLockFieldsCommand { get; }

        public FieldsLockAction LockAction
        {
            get => lockAction;
            set
            {
                if (SetProperty(ref lockAction, value))
                {
                    widgetEditView.LockOnSignAction = value;
                    SaveChanges();
                    RaisePropertyChanged(nameof(IsSelectFieldsAvailable));
                }
            }
        }

        public bool IsMarkAsReadonly
        {
            get => isMarkAsReadonly;
            set
            {
                if (SetProperty(ref isMarkAsReadonly, value))
                {
                    // Example: with lockAction All, turning the option off writes Invalid to the
                    // view, and turning it on again writes All back, because lockAction itself is
                    // never cleared here.
                    if (value)
                    {
                        widgetEditView.LockOnSignAction = lockAction;
                    }
                    else
                    {
                        widgetEditView.LockOnSignAction = FieldsLockAction.Invalid;
                    }

                    SaveChanges();
                    RaisePropertyChanged(nameof(IsSelectFieldsAvailable));
                }
            }
        }
        
        #endregion

        #region Methods

        /// <summary>
        /// Assigns the backing fields directly, bypassing the setters, so loading neither writes to
        /// the view nor saves.
        /// </summary>
        public override void Init()
        {
            // When Field.Locked is false, the options is not enabled and Action set to All by default
            // When Field.Locked is true, the options is enabled and Action is taken from field lock
            isMarkAsReadonly = widgetEditView.LockOnSignAction != FieldsLockAction.Invalid;

            if(isMarkAsReadonly)
                lockAction = widgetEditView.LockOnSignAction;
            else
                lockAction = FieldsLockAction.All;

            // Shows the view's current locked field names before any dialog is opened.
            lockFieldNames.AddRange(widgetEditView.LockFieldNames);
        }
        #endregion
    }
}
