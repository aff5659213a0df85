/*
 * Code-behind for the convert options window that turns each language picked in its combo box into
 * a call of the view model's select command, then empties the combo again.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Wpf.Dialogs;
using PDFCommon.ViewModels;

namespace PDFCommon.Dialogs
{
    public partial class SelectConvertOptionsDialog : DialogWindow, IDialogWindow
    {
        public SelectConvertOptionsDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Clearing SelectedValue raises this event again with nothing added, which the count check
        /// ignores. Because the command toggles, picking a language that is already chosen removes
        /// it.
        /// </summary>
        private void LanguagesComboOnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                ComboBox comboBox = (ComboBox)sender;
                comboBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                ((SelectConvertOptionsDialogViewModel)this.DataContext).SelectLanguageCommand.Execute((ConvertLanguageViewModel)e.AddedItems[0]);
                comboBox.SelectedValue = null;
            }
        }
    }
}
