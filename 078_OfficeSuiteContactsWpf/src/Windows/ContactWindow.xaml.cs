using OfficeSuite.Contacts.Wpf.ViewModels.Contacts;
using OfficeSuite.Organizer.Wpf.Windows;

namespace OfficeSuite.Contacts.Wpf.Windows
{
    /// <summary>
    /// The window of a contact, whose view model ContactWindowService sets as its DataContext; the window manager
    /// tracks it among the windows that close asynchronously. It closes when its view model asks to.
    /// </summary>
    public partial class ContactWindow : OfficeSuiteAsyncClosableWindow
    {
        public ContactWindow()
        {
            InitializeComponent();
            DataContextChanged += (sender, e) =>
            {
                if (e.NewValue is ContactWindowViewModel viewModel)
                {
                    viewModel.CloseInteraction.Raised += (s, args) =>
                    {
                        Close();
                        args.Callback(null);
                    };
                }
            };
        }
    }
}
