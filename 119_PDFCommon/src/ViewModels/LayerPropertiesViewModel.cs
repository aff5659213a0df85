/*
 * Edits the name, initial state and lock flag of one optional-content item. The constructor copies
 * the item's values into bindable properties, so edits stay local until OK. Ok writes back only
 * the values that differ and calls SaveChanges on the owning OptionalContent only when at least
 * one did. Both commands end by setting ShouldClose to true, which the view observes.
 */
using System;
using System.Windows.Input;
using PDF;
using Prism.Commands;
using Prism.Mvvm;

namespace PDFCommon.ViewModels
{
    public class LayerPropertiesViewModel : BindableBase
    {
        public LayerPropertiesViewModel(OptionalContent optionalContent, OptionalContent.Item item)
        {
            this.optionalContent = optionalContent;
            this.item = item;
            InitProperties();
        }

        public bool? ShouldClose
        {
            get => shouldClose;
            private set => SetProperty(ref shouldClose, value);
        }

        public string Name
        {
            get => name;
            set => SetProperty(ref name, value);
        }

        public OptionalContentState InitialState
        {
            get => initialState;
            set => SetProperty(ref initialState, value);
        }

        public bool IsLocked
        {
            get => isLocked;
            set => SetProperty(ref isLocked, value);
        }

        public ICommand OKCommand => okCommand ?? (okCommand = new DelegateCommand(Ok));

        public ICommand CancelCommand => cancelCommand ?? (cancelCommand = new DelegateCommand(Canecel));

        /// <summary>
        /// Closes without touching the item; the edited copies are simply dropped.
        /// </summary>
        private void Canecel()
        {
            ShouldClose = true;
        }

        private void Ok()
        {
            try
            {
                if (TrySetProperties())
                {
                    // Skipped when nothing changed, so an OK with no edits does not save.
                    optionalContent.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                PDFApplication.HandleError(ex, true);
            }

            // Set even after an error, so a failed save still closes the dialog.
            ShouldClose = true;
        }

        private void InitProperties()
        {
            Name = item.Name;
            InitialState = item.InitialState;
            IsLocked = item.IsLocked;
        }

        private bool TrySetProperties()
        {
            var valueChanged = false;

            try
            {
                // Each property is compared and assigned separately. If one assignment throws, the
                // ones before it stay applied to the item and the return value still reports them,
                // so Ok may save a partial change.
                if (!string.Equals(item.Name, Name))
                {
                    item.Name = Name;
                    valueChanged = true;
                }

                if (item.InitialState != InitialState)
                {
                    item.InitialState = InitialState;
                    valueChanged = true;
                }

                if (item.IsLocked != IsLocked)
                {
                    item.IsLocked = IsLocked;
                    valueChanged = true;
                }

                return valueChanged;
            }
            catch (Exception ex)
            {
                PDFApplication.HandleError(ex, true);
                return valueChanged;
            }

        }

        private readonly OptionalContent optionalContent;
        private OptionalContent.Item item;

        private DelegateCommand okCommand;
        private DelegateCommand cancelCommand;
        private bool? shouldClose;

        private string name;
        private OptionalContentState initialState;
        private bool isLocked;
    }
}
