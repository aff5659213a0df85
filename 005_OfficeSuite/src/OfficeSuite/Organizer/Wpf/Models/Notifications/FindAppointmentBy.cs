/*
 * Lists lookup keys matching the data source's three lookup groups, plus None.
 */
using QuareFen.Core.Contracts;
using OfficeSuite.Organizer.Wpf.Data;

namespace OfficeSuite.Organizer.Wpf.Models.Notifications {
    public enum FindAppointmentBy {
        None,
        ComponentId,
        ComponentIdAndFolder,
        EventId
    }
}
