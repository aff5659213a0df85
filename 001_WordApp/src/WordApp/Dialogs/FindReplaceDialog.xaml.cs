using System.ComponentModel;
using System.Windows;
using MiraLor;

namespace WordApp.Dialogs
{
    /// <summary>
    /// The find and replace dialog on a presenter (WordBasePresenterViewModel, its DataContext): closing it ends the
    /// editor's search.
    /// </summary>
    public partial class FindReplaceDialog : DialogWindowBase
    {
        public FindReplaceDialog()
        {
            InitializeComponent();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            (DataContext as WordBasePresenterViewModel)?.AbortSearch();
        }

        private void FindControl_CloseClick(object sender, RoutedEventArgs e) => Close();
    }
}
