/*
 * Marks the events of a dataset as deleted in the storage of their calendar account, passing on
 * whether notification emails should be sent. A null or empty dataset, or an account with no
 * calendar account, leaves storage untouched.
 */
namespace OfficeSuite.Calendar.Wpf.Services.Appointments;

using OfficeSuite.Calendar.Core;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;

internal class AppointmentDataRemoverService : IAppointmentDataRemoverService
{
    private readonly ICalendarApplication application;

    public AppointmentDataRemoverService(ICalendarApplication application)
    {
        this.application = application;
    }

    public void Remove(Account account, EventDataset dataset, DeleteAppointmentOptions options)
    {
        if (dataset is not null && dataset.Any())
        {
            var calendarAccount = this.application.GetAccount<ICalendarAccount>(account);
            if (calendarAccount is not null)
            {
                // Only options.SendEmail is read from the delete options.
                calendarAccount.Events.MarkEventsAsDeleted(dataset, options.SendEmail);
            }
        }
    }
}
