/*
 * A range row in the data validation options dialog. It raises PropertyChanged when Text changes
 * and offers Edit and Delete commands that pass this item back to Parent.
 */
using System.ComponentModel;
using System.Windows.Input;

namespace Spreadsheet.ViewModels.Dialogs
{
    public class RangeItem : INotifyPropertyChanged
    {
        private string _text;
        /// <summary>
        /// Edit and Delete have no effect until this is set.
        /// </summary>
        internal DataValidationOptionsDialogViewModel Parent { get; set; }
        public string Text
        {
            get { return _text; }
            set
            {
                // Equal values raise no notification.
                if (_text != value)
                {
                    _text = value;
                    OnPropertyChanged(nameof(Text));
                }
            }
        }

        public ICommand EditCommand
        {
            get
            {
                // Each read of this property builds a new command, which does nothing while Parent
                // is null.
                return new MiraLor.DelegateCommand(obj =>
                {
                    Parent?.EditRange(this);
                });
            }
        }

        public ICommand DeleteCommand
        {
            get
            {
                // Passes this exact instance so Parent can find the row to remove.
                return new MiraLor.DelegateCommand(obj =>
                {
                    Parent?.DeleteRange(this);
                });
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
