/*
 * Contacts zoom settings: zoom is turned off, with minimum and maximum both 1 and ZoomLevel fixed
 * at 100.
 */
using OfficeSuite.Organizer.Wpf.ViewModels.Base;

namespace OfficeSuite.Contacts.Wpf.ViewModels
{
    public class ContactsZoomViewModel : ZoomViewModelBase
    {
        public ContactsZoomViewModel()
        {
            this.ZoomEnabled = false;
            this.ZoomMin = 1;
            this.ZoomMax = 1;

            this.ZoomLevel = 100;
        }
    }
}
