/*
 * Carries a start time, an end time and the attendees' email addresses together as one object
 * whose properties can all be set.
 */
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.Interfaces;
using System;
using System.Collections.Generic;

namespace OfficeSuite.Calendar.Wpf.Data
{
    public class AppointmentCreatorContext
    {
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public IEnumerable<IEmailAddress> Attendees { get; set; }
    }
}
