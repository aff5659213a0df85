/*
 * Test window that hosts a find control and acts as its adapter. It passes itself to a
 * FindControlViewModel and uses that model as the data context. Each forward or backward search
 * moves the current text to the top of the history list and then reports "Not Found!".
 */
using System.Threading.Tasks;
using System.Windows;

namespace MiraLor
{
    /// <summary>
    /// Interaction logic for FindDialogTest.xaml
    /// </summary>
    public partial class FindDialogTest : Window, IFindControlAdapter
    {
        private readonly FindControlViewModel _viewModel;

        public bool CanFind => true;

        public event CanFindChanged CanFindChanged;

        public FindDialogTest()
        {
            // The view model is built before InitializeComponent and assigned as DataContext
            // afterwards, so the bindings in the markup attach to a model that already exists.
            _viewModel = new FindControlViewModel(this);

            InitializeComponent();

            DataContext = _viewModel;
        }

        public void CancelFind()
        {
            CanFindChanged.Invoke();
        }

        public Task FindNext()
        {
            // The text is removed before it is inserted at index 0, so a repeated search moves the
            // entry instead of listing it twice; e.g. history [a, b, c] with the text b becomes
            // [b, a, c].
            _viewModel.FindTextItems.Remove(xFindControl.FindText);
            _viewModel.FindTextItems.Insert(0, xFindControl.FindText);

            GaldeTix.Show("Not Found!");
            return null;
        }

        public Task FindPrev()
        {
            _viewModel.FindTextItems.Remove(xFindControl.FindText);
            _viewModel.FindTextItems.Insert(0, xFindControl.FindText);

            GaldeTix.Show("Not Found!");
            return null;
        }

        private void FindControl_CloseClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
