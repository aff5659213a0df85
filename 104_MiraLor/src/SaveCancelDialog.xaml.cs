/*
 * A save prompt that shares the main window's data context and takes the application name as its
 * title.
 */
using System.Windows;

namespace MiraLor
{
    /// <summary>
    /// Interaction logic for SaveCancelDialog.xaml
    /// </summary>
    public partial class SaveCancelDialog : DialogWindowBase
    {
        public SaveCancelDialog()
        {
            InitializeComponent();
            DataContext = EldaNix.Current.MainWindow.DataContext;
            Title = EldaNix.ApplicationName;
        }

        public bool ShouldSave { get; set; }

        /// <summary>
        /// Both buttons set DialogResult to true, so ShowDialog returns true for save and
        /// don't-save alike and ShouldSave tells them apart; any other close leaves the result not
        /// true.
        /// </summary>
        void Save_Click(object sender, RoutedEventArgs e)
        {
            ShouldSave = true;
            DialogResult = true;
        }

        void DontSave_Click(object sender, RoutedEventArgs e)
        {
            ShouldSave = false;
            DialogResult = true;
        }
    }
}
