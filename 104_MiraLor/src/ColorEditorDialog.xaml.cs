/*
 * Shows a modal color editor that starts from a given color and hands back the chosen color only
 * when OK is pressed with a valid hex entry. The color lives in a view model that serves as
 * DataContext, and SelectedColor reads it after the dialog closes.
 */
using QuareFen.Wpf.Dialogs;
using System.Windows;
using QuareFen.Wpf.Controls;
using System.Windows.Controls;
using QuareFen.Wpf.Utils;
using MiraLor.Utils;
using MiraLor.ViewModels;
using System.Windows.Media;

namespace MiraLor
{
    public partial class ColorEditorDialog : DialogWindow2
    {
        private ColorEditorDialogViewModel viewModel;

        public ColorEditorDialog(Color selectedColor)
        {
            InitializeComponent();

            viewModel = new ColorEditorDialogViewModel(selectedColor);
            DataContext = viewModel;
        }

        public Color SelectedColor => viewModel.SelectedColor;

        private void OnButtonOK(object sender, RoutedEventArgs e)
        {
            // check for valid HEX color code 
            TextBox textBox = xColorEditor.FindChildByName<TextBox>("PART_HEXColorNameTextBox");
            // The validity check runs on the raw text before the binding pushes it anywhere.
            bool validHex = HEXValidator.IsValidHex(textBox.Text);
            var bindingExp = textBox.GetBindingExpression(TextBox.TextProperty);
            // Pushes the typed text into the bound source whether or not it is valid hex.
            bindingExp.UpdateSource();

            // On invalid hex nothing else happens and the dialog stays open for correction.
            if (validHex)
            {
                viewModel.SelectedColor = xColorEditor.SelectedColor.Value;
                DialogResult = true;
                Close();
            }
        }

        /// <summary>
        /// A false DialogResult tells the caller to ignore SelectedColor.
        /// </summary>
        private void OnButtonCancel(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
