/*
 * Dialog window whose OK and Cancel buttons both just close it, with no other code-behind logic.
 */
using System.Windows;
using System.Windows.Controls;
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Wpf.Dialogs;
using MiraLor;
using OfficeSuite;

namespace MiraLor
{
    public partial class LanguageChangeDialog : DialogWindow2
    {
        public LanguageChangeDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only closes the window; no result or value is recorded here.
        /// </summary>
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Behaves exactly like the OK handler.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
