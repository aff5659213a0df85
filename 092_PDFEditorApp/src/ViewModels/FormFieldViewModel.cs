/*
 * Bindable name and checked flag for one form field; SetProperty raises PropertyChanged only when
 * a value actually differs.
 */
using Prism.Mvvm;

namespace PDFEditorApp.ViewModels
{
    public class FormFieldViewModel : BindableBase
    {
        private string name;
        private bool isChecked;

        public FormFieldViewModel(string name, bool isChecked = false)
        {
            // The constructor sets the fields directly, so no change notifications fire during
            // construction.
            this.name = name;
            this.isChecked = isChecked;
        }

        public string Name
        {
            get => name;
            set => SetProperty(ref name, value);
        }

        public bool IsChecked
        {
            get => isChecked;
            set => SetProperty(ref isChecked, value);
        }
    }
}
