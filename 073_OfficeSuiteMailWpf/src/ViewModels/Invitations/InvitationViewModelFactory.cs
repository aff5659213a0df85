/*
 * Builds the view model for a calendar invitation attached to a mail message. Produce picks the
 * event and attendee that belong to this factory's account. It parses the calendar's method text
 * into a ScheduleMailMethod and constructs the matching cancel, request, reply, counter or
 * decline-counter view model, syncing it before returning. The constructor only stores the account
 * and the services passed on to those view models.
 */
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Wpf.Enums;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using ILogger = OfficeSuite.Framework.ILogger;

namespace OfficeSuite.Mail.Wpf.ViewModels.Invitations
{
    public class InvitationViewModelFactory
    {
        private readonly IMailApplication application;
        private readonly ILogger logger;
        private readonly IAddressBookService addressBookService;
        private readonly ILocalizationService localizationService;
        private readonly IEventDescriptionFormatter eventDescriptionMetadataFilter;
        private readonly ICalendarEventDescriptor calendarEventDescriptor;
        private readonly Account account;

        public InvitationViewModelFactory(
            Account account,
            IMailApplication application,
            ILogger logger,
            IAddressBookService addressBookService,
            ILocalizationService localizationService,
            IEventDescriptionFormatter eventDescriptionMetadataFilter,
            ICalendarEventDescriptor calendarEventDescriptor)
        {
            this.application = application;
            this.logger = logger;
            this.addressBookService = addressBookService;
            this.localizationService = localizationService;
            this.eventDescriptionMetadataFilter = eventDescriptionMetadataFilter;
            this.calendarEventDescriptor = calendarEventDescriptor;
            this.account = account;
        }

        public InvitationViewModelBase Produce(IMailMessageSummaryLight mailMessageViewModel, ICalendar calendar)
        {
            // May be null; the null-conditional accesses below then match no organizer address.
            IMailAccount mainAccount = application.GetAccount<IMailAccount>(account);
            var method = calendar.Method;
            IAttendee attendee = null;
            ICalendarEvent calendarEvent = null;
            // Events are scanned in order and the loop stops at the first one where the user is
            // the organizer or a responding attendee. For example, with event A not listing the
            // user and event B listing the user as an email-responding attendee, A is skipped and
            // B is chosen with that attendee.
            foreach (var currentEvent in calendar.Events)
            {
                IAttendee attendeeToCompare = FindAttendee(currentEvent.Attendees, mainAccount?.MailAddress ?? string.Empty);

                if (currentEvent.Organizer != null)
                {
                    if (currentEvent.Organizer.Email.Equals(mainAccount?.MailAddress, System.StringComparison.InvariantCultureIgnoreCase))
                    {
                        // As organizer, the user's own attendee entry is preferred, else the
                        // event's first attendee, which is null when the event has none.
                        attendee = attendeeToCompare ?? currentEvent.Attendees.FirstOrDefault();
                        calendarEvent = currentEvent;
                        break;
                    }
                }

                // Reached when the user is not this event's organizer; the event is chosen only if
                // the user appears among its attendees with RespondByEmail set.
                if (attendeeToCompare != null)
                {
                    calendarEvent = currentEvent;
                    attendee  = attendeeToCompare;
                   break;
                }
            }

            // With no match the first event and its first attendee are used. An empty event list
            // produces no view model.
            if (calendarEvent == null) 
            {
                    calendarEvent = calendar.Events.FirstOrDefault();
                    if (calendarEvent == null)
                    {
                        return null;
                    }
                    // Null when the fallback event has no attendees; the view models are
                    // constructed with it anyway.
                    attendee = calendarEvent.Attendees.FirstOrDefault();
            }

            // Parsing ignores case, so "REQUEST" and "request" both give Request; text that does
            // not parse, including null, gives Unknown.
            var scheduleMailMethod = ConvertMethodToEnum(method);
            InvitationViewModelBase viewModel = null;
            // Unknown, or any method without a case here, leaves viewModel null, so Produce
            // returns null.
            switch (scheduleMailMethod)
            {
                case ScheduleMailMethod.Cancel:
                    viewModel =  new InvitationCancelViewModel(mailMessageViewModel, calendarEvent, attendee, account, calendar, application, localizationService, eventDescriptionMetadataFilter, calendarEventDescriptor);
                    break;
                
                case ScheduleMailMethod.Request:
                    // Only the request view model also receives the logger and the address book
                    // service.
                    viewModel = new InvitationRequestViewModel(mailMessageViewModel, calendarEvent, attendee, logger, account, addressBookService, calendar, application, localizationService, eventDescriptionMetadataFilter, calendarEventDescriptor);
                    break;

                case ScheduleMailMethod.Reply:
                    viewModel = new InvitationReplyViewModel(mailMessageViewModel, calendarEvent, attendee, account, calendar, application, localizationService, eventDescriptionMetadataFilter, calendarEventDescriptor);
                    break;
                case ScheduleMailMethod.Counter:
                    viewModel = new InvitationCounterViewModel(mailMessageViewModel, calendarEvent, attendee, account, calendar, application, localizationService, eventDescriptionMetadataFilter, calendarEventDescriptor);
                    break;
                case ScheduleMailMethod.DeclineCounter:
                    viewModel = new InvitationDeclineCounterViewModel(mailMessageViewModel, calendarEvent, attendee, account, calendar, application, localizationService, eventDescriptionMetadataFilter, calendarEventDescriptor);
                    break;
            }

            // Sync runs only when a view model was created, before it reaches the caller.
            viewModel?.Sync();

            return viewModel;
        }

             /// <summary>
             /// Returns the first attendee who responds by email and whose trimmed address equals
             /// mailAddress ignoring case; only the attendee side is trimmed, and null is returned
             /// when none match.
             /// </summary>
             private IAttendee FindAttendee(IEnumerable<IAttendee> attendees, string mailAddress)
        {
            foreach (var attendee in attendees)
            {
                if (attendee.RespondByEmail && string.Equals(attendee.Email.Trim(), mailAddress, System.StringComparison.OrdinalIgnoreCase))
                {
                    return attendee;
                }
            }

            return null;
        }

        private ScheduleMailMethod ConvertMethodToEnum(string method)
        {
            if (!System.Enum.TryParse(method, true, out ScheduleMailMethod convert))
            {
                convert = ScheduleMailMethod.Unknown;
            }

            return convert;
        }
    }
}
