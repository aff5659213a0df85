namespace PDFCommon.ViewModels
{
    using PDF;
    using Prism.Commands;
    using Prism.Mvvm;
    using System;
    using System.Windows.Input;

    /// <summary>
    /// ViewModel for LayerPropertiesDialog.
    /// </summary>
    public class LayerPropertiesViewModel : BindableBase
    {
        private OptionalContent optionalContent;
        private OptionalContent.Item item;
        private DelegateCommand okCommand;
        private DelegateCommand cancelCommand;
        private bool? shouldClose;
        private string name;
        private OptionalContentState initialState;
        private bool isLocked;

        /// <summary>
        /// Initializes a new instance of the <see cref="LayerPropertiesViewModel"/> class.
        /// </summary>
        /// <param name="optionalContent">The document optional context.</param>
        /// <param name="item">The optional content item.</param>
        public LayerPropertiesViewModel(OptionalContent optionalContent, OptionalContent.Item item)
        {
            this.optionalContent = optionalContent;
            this.item = item;

            // Copies the item's current values so the dialog starts from them; they are written
            // back only in Ok.
            InitProperties();
        }

        /// <summary>
        /// Gets a value indication whether the LayerPropertiesDialog should be closed.
        /// </summary>
        public bool? ShouldClose
        {
            get => shouldClose;
            private set => SetProperty(ref shouldClose, value);
        }

        /// <summary>
        /// Gets or sets the optional content item name.
        /// </summary>
        public string Name
        {
            get => name;
            set => SetProperty(ref name, value);
        }

        /// <summary>
        /// Gets or sets the optional context item initial state.
        /// </summary>
        public OptionalContentState InitialState
        {
            get => initialState;
            set => SetProperty(ref initialState, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the optional content item is locked.
        /// </summary>
        public bool IsLocked
        {
            get => isLocked;
            set => SetProperty(ref isLocked, value);
        }

        /// <summary>
        /// Gets the command for confirming layer properties are changed.
        /// </summary>
        public ICommand OKCommand => okCommand ?? (okCommand = new DelegateCommand(Ok));

        /// <summary>
        /// Gets the command for canceling layer properties changing.
        /// </summary>
        public ICommand CancelCommand => cancelCommand ?? (cancelCommand = new DelegateCommand(Canecel));

        private void Canecel()
        {
            ShouldClose = true;
        }

        /// <summary>
        /// The dialog closes even when saving fails, because the error is handled here and
        /// ShouldClose is set afterwards.
        /// </summary>
        private void Ok()
        {
            try
            {
                if (TrySetProperties())
                {
                    optionalContent.SaveChanges();
                }
            }
            catch (Exception e)
            {
                PDFApplication.HandleError(e, true);
            }

            ShouldClose = true;
        }

        private void InitProperties()
        {
            Name = item.Name;
            InitialState = item.InitialState;
            IsLocked = item.IsLocked;
        }

        /// <summary>
        /// Writes only the values that differ, so SaveChanges runs only when something actually
        /// changed. If a setter throws, the error is reported and the result counts only the
        /// changes made before it, so earlier writes are still saved.
        /// </summary>
        private bool TrySetProperties()
        {
            bool isChanged = false;

            try
            {
                // An item with no name compares as different from any non-null Name.
                if (!string.Equals(item.Name, Name))
                {
                    item.Name = Name;
                    isChanged = true;
                }

                if (item.InitialState != InitialState)
                {
                    item.InitialState = InitialState;
                    isChanged = true;
                }

                if (item.IsLocked != IsLocked)
                {
                    item.IsLocked = IsLocked;
                    isChanged = true;
                }

                return isChanged;
            }
            catch (Exception e)
            {
                PDFApplication.HandleError(e, true);
                return isChanged;
            }
        }
    }
}
