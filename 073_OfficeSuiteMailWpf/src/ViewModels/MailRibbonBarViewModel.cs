/*
 * Supplies the ribbon's starting values for new calendar items created from mail. Each read of
 * either property builds a fresh notification from today's date to the next day's date, and the
 * meeting variant also sets HasAttendees.
 */
using OfficeSuite.Organizer.Wpf.Models.Notifications;
using OfficeSuite.Organizer.Wpf.ViewModels.Base;
using System;

namespace OfficeSuite.Mail.Wpf.ViewModels
{
    public class MailRibbonBarViewModel : RibbonBarViewModelBase
    {
        #region Events

        public override CreateEventNotification NewEventNotification
        {
            get
            {
                // DateTime.Now.Date is local midnight, so a read at 15:30 gives a span from 00:00
                // today to 00:00 tomorrow.
                var eventNotification = new CreateEventNotification { StartDate = DateTime.Now.Date, EndDate = DateTime.Now.Date.AddDays(1) };
                return eventNotification;
            }
        }

        public override CreateEventNotification NewMeetingNotification
        {
            get
            {
                var eventNotification = new CreateEventNotification
                {
                    StartDate = DateTime.Now.Date, 
                    EndDate = DateTime.Now.Date.AddDays(1),
                    HasAttendees = true
                };
                return eventNotification;
            }
        }

        #endregion
    }
}
