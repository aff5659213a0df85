/*
 * A dialog that prompts for one line of text. The caller sets UserInput (the prefill) and
 * InputLabel before showing it, and Loaded copies them into the text box and label. OK writes the
 * box text back to UserInput and closes with DialogResult true. OK stays disabled while the box is
 * empty.
 */
using QuareFen.Wpf.Dialogs;
using System.Windows;

namespace MiraLor
{
    /// <summary>
    /// Interaction logic for InputDialog.xaml
    /// </summary>
    public partial class InputDialog : DialogWindow2
    {
        public string UserInput { get; set; }
        public string InputLabel { get; set; }
        public InputDialog()
        {
            InitializeComponent();
            this.DataContext = this;
            this.Loaded += InputDialog_Loaded;
            // OK starts disabled; OnInputChanged enables it once the box holds text.
            this.OkButton.IsEnabled = false;
        }

        private void InputDialog_Loaded(object sender, RoutedEventArgs e)
        {
            this.xInput.Text = UserInput;
            this.xMessage.Content = InputLabel;
            this.xInput.SelectAll();
        }

        private void OnButtonOK(object sender, RoutedEventArgs e)
        {
            UserInput = this.xInput.Text;
            // UserInput has already been overwritten by this point, even when the method returns
            // here and leaves the dialog open.
            if (string.IsNullOrEmpty(UserInput))
                return;

            DialogResult = true;
        }

        private void OnButtonCancel(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        void OnInputChanged(object sender, RoutedEventArgs e)
        {
            OkButton.IsEnabled = ((!string.IsNullOrEmpty(xInput.Text)));
        }
    }
}
