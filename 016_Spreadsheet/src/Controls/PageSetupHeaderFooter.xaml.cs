/*
 * Lets the user edit page header and footer text in text boxes and insert field codes into them
 * from buttons. Focus handlers record which text box is active and its text on entry; IsEditing
 * and ActiveTextId report this through PropertyChanged. Field-code buttons write into whichever
 * text box holds keyboard focus, and Escape puts back the text saved on focus entry.
 */
using OfficeSuite.Localization.Resources;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Spreadsheet.Controls
{
    public partial class PageSetupHeaderFooter : UserControl, INotifyPropertyChanged
    {
        #region  ~ Properties

        private bool _isEditing;
        public bool IsEditing
        {
            get { return _isEditing; }

            private set
            {
                // Raises PropertyChanged only when the value actually changes, so repeated focus
                // events cause no extra notifications.
                if (value != _isEditing)
                {
                    _isEditing = value;
                    RaisePropertyChanged("IsEditing");
                }
            }
        }

        private string _activeTextId;
        public string ActiveTextId
        {
            get { return _activeTextId; }

            private set
            {
                if (value != _activeTextId)
                {
                    _activeTextId = value;
                    RaisePropertyChanged("ActiveTextId");
                }
            }
        }

        #endregion ~ Properties

        #region  ~ Constructors

        public PageSetupHeaderFooter()
        {
            InitializeComponent();
        }

        #endregion ~ Constructors

        #region  ~ Handlers

       
        /// <summary>
        /// Works only while a text box holds keyboard focus at click time; otherwise nothing is
        /// inserted.
        /// </summary>
        private void SpecialCode_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            TextBox textBox = Keyboard.FocusedElement as TextBox;
            if (button != null && textBox != null)
            {
                string buttonParam = button.CommandParameter as string;
                string specialCode = "";
                // Each letter of the button's CommandParameter adds one localized field code, and
                // unknown letters are skipped. For example, "PN" yields "&[" + Excel_hf_Page +
                // "]&[" + Excel_hf_Pages + "]".
                for (int i = 0; i < buttonParam.Length; i++)
                {
                    String spcStr = null;
                    switch (buttonParam[i])
                    {
                        case 'P':
                        case 'p':
                            spcStr = OfficeStrings.Excel_hf_Page;
                            break;
                        case 'N':
                        case 'n':
                            spcStr = OfficeStrings.Excel_hf_Pages;
                            break;
                        case 'D':
                        case 'd':
                            spcStr = OfficeStrings.Excel_hf_Date;
                            break;
                        case 'T':
                        case 't':
                            spcStr = OfficeStrings.Excel_hf_Time;
                            break;
                        case 'F':
                        case 'f':
                            spcStr = OfficeStrings.Excel_hf_File;
                            break;
                        case 'Z':
                        case 'z':
                            spcStr = OfficeStrings.Excel_hf_Path;
                            break;
                        case 'A':
                        case 'a':
                            spcStr = OfficeStrings.Excel_hf_Tab;
                            break;
                    }
                    if (spcStr != null)
                    { 
                        specialCode += "&[" + spcStr + "]";
                    }
                }
                // Replaces the current selection, or inserts at the caret if nothing is selected.
                textBox.SelectedText = specialCode;
                // Moves the caret to just after the inserted codes, so further typing follows them
                // rather than replacing them.
                int position = textBox.SelectionStart + textBox.SelectionLength;
                textBox.Select(position, 0);
            }
        }
        /// <summary>
        /// Text of the focused box at the moment it gained focus, kept for the Escape revert; it is
        /// null while no box is being edited.
        /// </summary>
        string oldText;
        private void Edit_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            oldText = (sender as TextBox).Text;
            // The text box's Name becomes the id, so the focused box can be identified through
            // ActiveTextId.
            ActiveTextId = (sender as TextBox)?.Name;
            IsEditing = true;
        }
        private void Edit_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Clearing these on focus loss keeps IsEditing false and ActiveTextId null whenever no
            // header or footer box is focused.
            ActiveTextId = null;
            IsEditing = false;
            oldText = null;
        }

        #endregion  ~ Handlers

        #region ~ Methods
        public event PropertyChangedEventHandler PropertyChanged;
        private void RaisePropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        #endregion ~ Methods

        private void UserControl_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                TextBox textBox = Keyboard.FocusedElement as TextBox;
                if (textBox != null)
                {
                    // The text must be restored before clearing focus, because the lost-focus
                    // handler sets oldText to null.
                    textBox.Text = oldText;
                    Keyboard.ClearFocus();
                    // Moves focus to the control itself, which ends editing through the lost-focus
                    // handler.
                    Focus();
                    e.Handled = true;
                }
            }
        }

        
    }
}
