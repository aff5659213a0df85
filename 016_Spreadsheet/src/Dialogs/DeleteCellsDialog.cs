/*
 * Keeps the user's chosen delete option between openings of the dialog. The constructor loads a
 * dictionary stored under the class's type name. OkClicked writes the current option back under
 * the same key, then closes the host window with a true result. SelectedOption raises
 * PropertyChanged, so bindings on this control, which is its own DataContext, refresh.
 */
using ExcelLibInterop;
using Spreadsheet.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Spreadsheet.Dialogs
{

    public partial class DeleteCellsDialog : UserControl, INotifyPropertyChanged
    {
        private const string PropertyName = "SelectedOption";

        private DeleteOptions option;

        /// <summary>
        /// OkClicked stores this same instance again, so any other keys it holds are kept.
        /// </summary>
        private Dictionary<string, object> dialogData;

        public DeleteCellsDialog()
        {
            InitializeComponent();

            dialogData = DialogDataManager.GetDialogData(GetType().Name);

            if (dialogData == null)
            {
                dialogData = new Dictionary<string, object>();
                // On first use the key holds the enum's default value, so later reads find it.
                dialogData[PropertyName] = option;
            }
            else
            {
                // The cast expects the stored value to be a DeleteOptions.
                option = (DeleteOptions)dialogData[PropertyName];
            }

            DataContext = this;

			throw new Exception("Missing localizations");
		}


        public event PropertyChangedEventHandler PropertyChanged;

        public DeleteOptions SelectedOption
        {
            get { return option; }
            set
            {
                // Assigning an equal value raises no change notification.
                if (value != option)
                {
                    option = value;
                    OnPropertyChanged(PropertyName);
                }
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void OkClicked(object sender, RoutedEventArgs e)
        {
            dialogData[PropertyName] = option;
            DialogDataManager.SetDialogData(GetType().Name, dialogData);
            (Parent as Window).DialogResult = true;
        }
    }
}
