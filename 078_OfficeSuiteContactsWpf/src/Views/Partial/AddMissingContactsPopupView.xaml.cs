/*
 * Popup view whose data context is a view model resolved from the service locator each time the
 * control is constructed.
 */
using CommonServiceLocator;
using OfficeSuite.Organizer.Wpf.Controls;
using OfficeSuite.Contacts.Wpf.ViewModels.Partial;

namespace OfficeSuite.Contacts.Wpf.Views.Partial
{
    /// <summary>
    /// Interaction logic for AddMissingContactsPopupView.xaml
    /// </summary>
    public partial class AddMissingContactsPopupView : UserControlBase
    {
        public AddMissingContactsPopupView()
        {
            // Assigned before InitializeComponent, so XAML bindings resolve against the view model
            // from the start.
            DataContext = ServiceLocator.Current.GetInstance<AddMissingContactsPopupViewModel>();
            InitializeComponent();
        }
    }
}
