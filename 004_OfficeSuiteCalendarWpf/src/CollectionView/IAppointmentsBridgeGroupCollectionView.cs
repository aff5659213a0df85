/*
 * Contract for an appointment collection view that can update one appointment and set the selected
 * item for a given Account. It can also enumerate its contents as AppointmentLightViewModel
 * objects.
 */
using System.Collections.Generic;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Wpf.ViewModels;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Wpf.CollectionView;

namespace OfficeSuite.Calendar.Wpf.CollectionView
{
    public interface IAppointmentsBridgeGroupCollectionView : IEntityCollectionView<AppointmentLight>
    {
        void UpdateMessage(Account account, AppointmentLight appointmentLight);
        
        void SetSelectedItemId(Account account, int messageId);

        IEnumerator<AppointmentLightViewModel> GetDataEnumerator();
    }
}
