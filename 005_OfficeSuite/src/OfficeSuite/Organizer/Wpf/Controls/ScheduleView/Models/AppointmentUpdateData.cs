/*
 * Pairs an appointment as it stands with its updated version, one entry per change in
 * AppointmentsModifiedEventArgs.
 */
using RpcMeta = OfficeSuite.Organizer.Rpc.Organizer;
using OfficeSuite.Organizer.Wpf.Data;
using OfficeSuite.Organizer.Core.Extensions;

namespace OfficeSuite.Organizer.Wpf.Controls.ScheduleView.Models;

public class AppointmentUpdateData
{
    public IAppointmentData AppointmentToUpdate { get; set; }
    public IAppointmentData UpdatedAppointment { get; set; }
}
