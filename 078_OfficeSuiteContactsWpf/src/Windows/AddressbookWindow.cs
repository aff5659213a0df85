using OfficeSuite.Organizer.Wpf.Windows;

namespace OfficeSuite.Contacts.Wpf.Windows
{
    /// <summary>
    /// The window of the address book; the window manager tracks it among the windows that close asynchronously.
    /// Its layout is in no part: AddressbookWindow.xaml is its plainest form.
    /// </summary>
    public partial class AddressbookWindow : OfficeSuiteAsyncClosableWindow
    {
        public AddressbookWindow()
        {
            InitializeComponent();
        }
    }
}
