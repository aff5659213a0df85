using MiraLor;
using System.Windows;
using System.Windows.Automation;

namespace WordApp.Dialogs
{
    /// <summary>
    /// LanguageDialog xmal.cs
    /// </summary>
    public partial class LanguageDialog : DialogWindowBase
    {
        /// <summary>
        /// Initializes the language dialog
        /// </summary>
        public LanguageDialog()
        {
            // Loads the XAML, which creates LanguageListBox and wires the OK button to OnButtonOk.
            InitializeComponent();
        }

        /// <summary>
        /// closes the window
        /// </summary>
        /// <param name="sender">sender of the event</param>
        /// <param name="e">event arguments</param>
        private void OnButtonOk(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog and makes that call
            // return true; only the OK button sets it here.
            DialogResult = true;
            Close();
        }
    }
}
