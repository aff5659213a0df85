/*
 * A WPF dialog window that binds to itself, stores a pages view model passed in through an untyped
 * property, and closes with a false result from its cancel handler.
 */
using System.Windows;
using System.ComponentModel;
using quarefen.wordbe;

namespace WordApp.Dialogs
{
    public partial class BookmarkPanel : MiraLor.DialogWindowBase, INotifyPropertyChanged
    {
        WordApp.PageView.WordPagesViewModel _pagesViewModel = null;

        public BookmarkPanel()
        {
            InitializeComponent();
            // Bindings in the markup resolve against this window, so its own properties are
            // bindable.
            this.DataContext = this;
        }
        public object PagesViewModel
        {
            get
            {
                return _pagesViewModel;
            }
            set
            {
                // A value of another type throws InvalidCastException; null is stored as is.
                _pagesViewModel = (WordApp.PageView.WordPagesViewModel)value;
            }
        }
        void xCancel_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a dialog opened with ShowDialog, which then returns
            // false.
            this.DialogResult = false;
        }

        #region INotifyPropertyChanged interface members
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName = null)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
