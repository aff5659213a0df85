using OfficeSuite.Contacts.Wpf.ViewModels.Groups;
using OfficeSuite.Organizer.Wpf.Windows;

namespace OfficeSuite.Contacts.Wpf.Windows
{
    /// <summary>
    /// The window of a group, whose view model GroupWindowService sets as its DataContext; the window manager tracks
    /// it among the windows that close asynchronously. It closes when its view model asks to.
    /// </summary>
    public partial class GroupWindow : OfficeSuiteAsyncClosableWindow
    {
        public GroupWindow()
        {
            InitializeComponent();
            DataContextChanged += (sender, e) =>
            {
                if (e.NewValue is GroupViewModel viewModel)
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
