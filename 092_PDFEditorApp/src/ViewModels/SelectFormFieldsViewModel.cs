/*
 * Lets the user choose a subset of form fields. On opening, each available field is wrapped in a
 * FormFieldViewModel, checked when it appears in SelectedFields. Two commands check or clear every
 * entry. Apply closes with the names of the checked fields, and Cancel closes with a result built
 * from the flag true.
 */
using PDFEditorApp.Dialogs.Parameters;
using PDFEditorApp.Dialogs.Results;
using MiraLor;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using QuareFen.Framework.Wpf.DialogService;

namespace PDFEditorApp.ViewModels
{
    public class SelectFormFieldsViewModel:DialogAware
    {
        private ObservableCollection<FormFieldViewModel> availableFormFields;
        public SelectFormFieldsViewModel()
        {
            availableFormFields = new ObservableCollection<FormFieldViewModel>();
            SelectAllCommand = new DelegateCommand(SelectAll);
            DeselectAllCommand = new DelegateCommand(DeselectAll);
            CancelCommand = new DelegateCommand(Cancel);
            ApplyCommand = new DelegateCommand(Apply);
        }

        /// <summary>
        /// The command parameter is ignored; every listed field is checked.
        /// </summary>
        private void SelectAll(object obj)
        {
            foreach(var field in AvailableFormFields)
            {
                field.IsChecked = true;
            }
        }

        private void DeselectAll(object obj)
        {
            foreach(var field in AvailableFormFields)
            {
                field.IsChecked = false;
            }
        }

        public override void OnDialogOpened(IDialogParameters parameters)
        {
            if (parameters is SelectFormFieldsDialogParameters fieldsDialogParameters)
            {
                foreach (var field in fieldsDialogParameters.AvailableFields)
                {
                    // A field starts checked only if SelectedFields contains it. For example,
                    // available [A, B, C] with selected [B] leaves only B checked.
                    FormFieldViewModel formFieldViewModel = new FormFieldViewModel(field, fieldsDialogParameters.SelectedFields.Contains(field));
                    AvailableFormFields.Add(formFieldViewModel);
                }
            }
        }

        public ObservableCollection<FormFieldViewModel> AvailableFormFields { get { return availableFormFields; } }
        public ICommand CancelCommand { get; }
        public ICommand ApplyCommand { get; }
        public ICommand SelectAllCommand { get; }
        public ICommand DeselectAllCommand { get; }

        private void Apply(object obj)
        {
            // Names follow the list order of the checked fields; with none checked, the result
            // gets an empty sequence.
            SelectFormFieldsResult selectFormFieldsDialogResult = new SelectFormFieldsResult(AvailableFormFields.Where(x=>x.IsChecked).Select(x=>x.Name));
            RaiseRequestClose(selectFormFieldsDialogResult);
        }

        private void Cancel(object obj)
        {
            // Cancel passes true rather than a name list, giving a result of a different kind from
            // Apply's.
            RaiseRequestClose(new SelectFormFieldsResult(true));
        }
    }
}
