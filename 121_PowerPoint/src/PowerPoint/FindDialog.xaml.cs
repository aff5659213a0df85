/*
 * Runs a search dialog bound to a search view model, marking the view model as searching once the
 * window loads and aborting its search when the window closes, including through the find
 * control's close click.
 */
namespace PowerPoint {
    using System.ComponentModel;
    using System.Windows;
    using MiraLor;
    using Telerik.Windows.Controls;

    /// <summary>
    /// Interaction logic for FindDialog.xaml
    /// </summary>
    public partial class FindDialog : DialogWindowBase {
        public FindDialog() {
            this.InitializeComponent();
            this.Loaded += delegate {
                (this.ViewModel as IViewModelBase).IsSearching = true;
            };
        }

        protected override void OnClosing(CancelEventArgs e) {
            base.OnClosing(e);
            this.ViewModel.AbortSearch();
        }

        void FindControl_CloseClick(object sender, RoutedEventArgs e) {
            this.Close();
        }

        /// <summary>
        /// The cast gives null when the data context does not implement the search interface.
        /// </summary>
        IViewModelSearch ViewModel => this.DataContext as IViewModelSearch;
    }
}
