/*
 * View model for one file-info property row that switches between showing and editing its value.
 * The Edit command turns edit mode on. Losing focus, or pressing Escape or Enter, turns it off.
 * IsEditMode is set through SetProperty, so the view is notified and can swap between display and
 * editor. The constructor stores the row data and then creates the three Prism commands.
 */
namespace MiraLor
{
    using System.Windows.Input;
    using System;
    using Prism;

    public class FileMenuEditableInfoPropertyViewModel : FileMenuInfoPropertyViewModel
    {
        public FileMenuEditableInfoPropertyViewModel(string name, string value, string property) : base()
        {
            this.PropertyName = name;
            this.PropertyValue = value;
            this.Property = property;
            // The command properties have private setters and raise no change notification, so
            // they must be assigned here, before any binding reads them.
            this.InitCommands();
        }

        private bool isEditMode;
        public bool IsEditMode
        {
            get => this.isEditMode;
            // SetProperty raises PropertyChanged only when the new value differs from the stored
            // one.
            protected set => this.SetProperty(ref this.isEditMode, value);
        }

        public ICommand EditCommand
        {
            get;
            private set;
        }

        public ICommand LostFocusCommand
        {
            get;
            private set;
        }

        public ICommand KeyDownCommand
        {
            get;
            private set;
        }

        protected string Property
        {
            get;
            set;
        }

        protected virtual void Edit(object obj)
        {
            this.IsEditMode = true;
        }

        protected virtual void LostFocus(object obj)
        {
            this.IsEditMode = false;
        }

        protected virtual void KeyDown(object obj)
        {
            // Any parameter that is not an EventToCommandArgs carrying KeyEventArgs, null
            // included, yields null here and the key is ignored.
            if (((obj as EventToCommandArgs)?.EventArgs as KeyEventArgs) is KeyEventArgs e)
            {
                // Escape and Enter both just leave edit mode, and PropertyValue is left untouched.
                if (e.Key == Key.Escape || e.Key == Key.Enter)
                {
                    this.IsEditMode = false;
                }
            }
        }

        private void InitCommands()
        {
            this.EditCommand = new DelegateCommand(Edit);
            this.LostFocusCommand = new DelegateCommand(LostFocus);
            this.KeyDownCommand = new DelegateCommand(KeyDown);
        }
    }
}
