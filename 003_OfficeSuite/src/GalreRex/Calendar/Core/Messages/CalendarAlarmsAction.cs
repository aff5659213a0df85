using GalreRex.Calendar.Core.EventArguments;
using GalreRex.Calendar.Storage.Entities;
using GalreRex.Organizer.Common.Data;

namespace GalreRex.Calendar.Core.Messages
{
    /// <summary>
    /// Alarm event arguments that also carry the account they belong to.
    /// </summary>
    public class CalendarAlarmsAction : CalendarAlarmsEventArgs
    {
        public Account Account { get; set; }
    }
}
