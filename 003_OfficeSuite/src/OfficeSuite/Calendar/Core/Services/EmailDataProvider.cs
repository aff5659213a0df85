/*
 * Builds outgoing meeting emails that carry an iCalendar attachment: invitations, replies,
 * cancellations, counter-proposals and declined counter-proposals. Each public method turns domain
 * events into an Ical.Net calendar, usually through the adapter factory. It then decides whether
 * the current account acts as organizer or attendee by comparing its address with the organizer or
 * attendee list, and sets the calendar's Method. The calendar, sender and recipients go to
 * CreateEmailData, which serializes the calendar into a UTF-8 calendar part, builds the subject
 * from the Method and flags, and picks the body. Several methods return null when the account's
 * role does not fit or no recipient is left.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using QuareFen.Core.Contracts.Interfaces;
using OfficeSuite.Calendar.Core.Adapters.ToCalNet;
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Calendar.Core.DataServices;
using OfficeSuite.Calendar.Core.iCalendar;
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using Ical.Net;
using Ical.Net.DataTypes;
using Ical.Net.Serialization;

namespace OfficeSuite.Calendar.Core.Services
{
    /// <summary>
    /// Stateless apart from its injected services, so the current account address is fetched again
    /// on every role check rather than cached.
    /// </summary>
    public class EmailDataProvider : Interfaces.IEmailDataProvider
    {
        /// <summary>
        /// Source of the current account's address and display name, which every organizer,
        /// attendee and sender decision compares against.
        /// </summary>
        private readonly IAccountEmailAddressService accountEmailAddressService;
        /// <summary>
        /// Used only when the current account cannot be found among an event's attendees.
        /// </summary>
        private readonly Framework.ILogger logger;
        /// <summary>
        /// Converts an EventDataset or single event into an Ical.Net calendar; some overloads take
        /// an options callback that replaces attendees or organizer before the calendar is
        /// produced.
        /// </summary>
        private readonly ICalNetAdapterFactory calNetAdapterFactory;
        /// <summary>
        /// Used only by CreateEmailData to turn the calendar description into body text for REQUEST
        /// messages.
        /// </summary>
        private readonly ICalNetDescriptionFormatter descriptionFormatter;
        /// <summary>
        /// Maps the first event's numeric priority to high or low mail importance in
        /// CreateRequestEmailData.
        /// </summary>
        private readonly IEventPriorityService eventPriorityService;

        public EmailDataProvider(
            IAccountEmailAddressService accountEmailAddressService,
            Framework.ILogger logger,
            ICalNetAdapterFactory calNetAdapterFactory,
            ICalNetDescriptionFormatter descriptionFormatter,
            IEventPriorityService eventPriorityService)
        {
            this.accountEmailAddressService = accountEmailAddressService;
            this.logger = logger;
            this.calNetAdapterFactory = calNetAdapterFactory;
            this.descriptionFormatter = descriptionFormatter;
            this.eventPriorityService = eventPriorityService;
        }

        /// <summary>
        /// Returns an invitation only when the current account is the organizer and at least one
        /// non-organizer attendee is flagged for email, otherwise null. For example, with attendees
        /// A (SendEmail), B (SendEmail and SendCancelEmail) and C (no flags), only A receives the
        /// REQUEST.
        /// </summary>
        public EmailData CreateRequestEmailData(EventDataset dataset, bool isUpdate = false)
        {
            EmailData emailData = null;

            Ical.Net.Calendar calendar = this.calNetAdapterFactory.CreateAdapter(dataset);

            // Deferred query: it is evaluated again for each Contains check below. Contains uses
            // default string equality, so the match is case-sensitive, unlike the EmailEquals
            // comparisons elsewhere.
            IEnumerable<string> addressesWithSendEmailFlag = dataset.SelectMany(e => e.Attendees)
                .Where(a => a.SyncFlag.HasFlag(SyncFlag.SendEmail) && !a.SyncFlag.HasFlag(SyncFlag.SendCancelEmail))
                .Select(c => c.GetEmail());

            if (this.IsSenderOrganizer(calendar.GetOrganizer()))
            {
                EmailAddress organizerEmailAddress = this.GetOrganizerEmailAddress(calendar);
                IEnumerable<EmailAddress> attendeeEmailAddresses = this.GetAttendeesWithoutOrganizer(calendar)
                    .Where(e => addressesWithSendEmailFlag.Contains(e.Address));
                if (organizerEmailAddress != null && attendeeEmailAddresses != null && attendeeEmailAddresses.Any())
                {
                    // Method must be set before CreateEmailData, because the subject prefix and
                    // the choice of description as body both branch on it.
                    calendar.Method = "REQUEST";
                    emailData = this.CreateEmailData(calendar, organizerEmailAddress, attendeeEmailAddresses, isUpdate);

                    // An empty dataset yields priority 0; a value the service rates as neither
                    // high nor low leaves Importance at its default.
                    int priority = dataset.FirstOrDefault()?.Priority ?? 0;
                    if (this.eventPriorityService.IsHighPriority(priority))
                    {
                        emailData.Importance = MailImportance.High;
                    }
                    else if (this.eventPriorityService.IsLowPriority(priority))
                    {
                        emailData.Importance = MailImportance.Low;
                    }
                }
            }

            return emailData;
        }

        /// <summary>
        /// Builds a REPLY from the current account to the organizer, only when the account is not
        /// the organizer. The attendee named by updatedAttendeeEmail supplies the participation
        /// status. If that attendee is missing from the first event, First throws. If the account
        /// cannot be found among the attendees, the sender is null and CreateEmailData throws
        /// ArgumentNullException.
        /// </summary>
        public EmailData CreateReplyEmailData(EventDataset dataset, string updatedAttendeeEmail)
        {
            EmailData emailData = null;

            Ical.Net.Calendar calendar = this.calNetAdapterFactory.CreateAdapter(dataset);

            if (!this.IsSenderOrganizer(calendar.GetOrganizer()))
            {
                EmailAddress currentEmailAddress = this.GetCurrentEmailFromAttendees(calendar);
                EmailAddress organizerEmailAddress = this.GetOrganizerEmailAddress(calendar);

                // A second calendar is built without an organizer for the attachment; the first
                // calendar still holds the organizer and is only used for the sender and receiver
                // addresses.
                Ical.Net.Calendar methodedCalendar = this.calNetAdapterFactory.CreateAdapter(dataset, options => options.RemoveOrganizer());
                methodedCalendar.Events.ForEach(ce =>
                {
                    // Strips every other attendee, so the REPLY reports only the replying
                    // attendee's status.
                    ce.Attendees.RemoveAll(a => !a.EmailEquals(updatedAttendeeEmail));
                });

                ParticipationStatus status = dataset.Events.First().Attendees.First(a => a.EmailEquals(updatedAttendeeEmail)).ParticipationStatusEnum;

                methodedCalendar.Method = "REPLY";

                emailData = this.CreateEmailData(
                    methodedCalendar,
                    currentEmailAddress,
                    organizerEmailAddress,
                    replyingAttendeeStatus: status);
            }

            return emailData;
        }

        /// <summary>
        /// Shared tail of the two public cancel overloads. It mutates the given calendar: Method
        /// becomes CANCEL and each summary gets a "Cancelled: " prefix. GenerateEmailSubject adds
        /// nothing for CANCEL when isOccurrence is false, so a summary "Standup" gives the subject
        /// "Cancelled: Standup". All non-organizer attendees receive it; SendEmail flags are not
        /// consulted here.
        /// </summary>
        private EmailData CreateCancelEmailData(Ical.Net.Calendar calendar)
        {
            EmailData emailData = null;
            if (this.IsSenderOrganizer(calendar.GetOrganizer()))
            {
                calendar.Method = "CANCEL";
                calendar.Events.ForEach(e => e.Summary = "Cancelled: " + e.Summary);

                EmailAddress organizerEmailAddress = this.GetOrganizerEmailAddress(calendar);
                IEnumerable<EmailAddress> attendeeEmailAddresses = this.GetAttendeesWithoutOrganizer(calendar);
                if (organizerEmailAddress != null && attendeeEmailAddresses != null && attendeeEmailAddresses.Any())
                {
                    emailData = this.CreateEmailData(
                        calendar,
                        organizerEmailAddress,
                        attendeeEmailAddresses);
                }
            }

            return emailData;
        }

        /// <summary>
        /// Cancels the meeting for one attendee only. The organizer check uses the first event's
        /// stored OrganizerAddress, not the organizerAddress argument, which is only written into
        /// the calendar.
        /// </summary>
        public EmailData CreateCancelEmailData(EventDataset dataset, CalendarAttendee attendee, string organizerAddress, string organizerDisplayName)
        {
            EmailData emailData = null;

            if (this.IsSenderOrganizer(new Ical.Net.DataTypes.Organizer(dataset.Events.First().OrganizerAddress)))
            {
                Ical.Net.Calendar calendar = this.calNetAdapterFactory.CreateAdapter(
                    dataset,
                    options =>
                    {
                        options.SetAttendees(new List<CalendarAttendee> { attendee });
                        options.SetOrganizer(organizerAddress, organizerDisplayName);
                    });

                // The STATUS property is cleared here, whereas the whole-dataset cancel below sets
                // it to CANCELLED.
                calendar.Events.ForEach(e => e.Status = null);

                emailData = CreateCancelEmailData(calendar);
            }

            return emailData;
        }

        /// <summary>
        /// Processes each child event on its own. Where the account is organizer and the event has
        /// attendees, it produces a CANCEL with STATUS CANCELLED. Where the account is an attendee,
        /// it produces a declining REPLY. Events where the account is neither produce nothing. A
        /// null result from the helper calls is still added to the list.
        /// </summary>
        public IEnumerable<EmailData> CreateCancelEmailData(EventDataset dataset)
        {
            List<EmailData> emailsData = new List<EmailData>();

            foreach (CalendarEvent childEvent in dataset.Events)
            {
                if (this.IsSenderOrganizer(new Ical.Net.DataTypes.Organizer(childEvent.OrganizerAddress)))
                {
                    if (childEvent.Attendees.Any())
                    {
                        Ical.Net.Calendar calendar = this.calNetAdapterFactory.CreateAdapter(
                            new EventDataset(new List<CalendarEvent> { childEvent }),
                            options =>
                            {
                                options.SetAttendees(childEvent.Attendees);
                                options.SetOrganizer(childEvent.OrganizerAddress, childEvent.OrganizerDisplayName);
                            });

                        calendar.Events.ForEach(e => e.Status = "CANCELLED");

                        EmailData emailData = this.CreateCancelEmailData(calendar);
                        emailsData.Add(emailData);
                    }
                }
                else if (this.IsSenderAttendee(childEvent))
                {
                    string email = this.accountEmailAddressService.GetCurrentAccountEmailAddress();
                    // Cannot fail here, because IsSenderAttendee just matched the same address
                    // with the same EmailEquals test.
                    CalendarAttendee targetAttendee = childEvent.Attendees.First(a => a.EmailEquals(email));
                    targetAttendee.ParticipationStatusEnum = ParticipationStatus.Declined;
                    // Clears only the SendCancelEmail bit on the caller's attendee object; for
                    // example, SendEmail|SendCancelEmail becomes SendEmail.
                    targetAttendee.SyncFlag = targetAttendee.SyncFlag & ~SyncFlag.SendCancelEmail;

                    // CreateReplyEmailData repeats the organizer check; here it passes, and the
                    // Declined status gives the subject prefix "Invitation Declined".
                    EmailData emailData = this.CreateReplyEmailData(new EventDataset(new CalendarEvent[] { childEvent }), email);
                    emailsData.Add(emailData);
                }
            }

            return emailsData;
        }

        /// <summary>
        /// Cancels one occurrence, identified by recurrenceId in UTC ticks. As organizer, it sends
        /// a CANCEL whose RECURRENCE-ID, start and end point at that occurrence. As attendee, it
        /// rewrites the caller's CalendarEvent to the occurrence and sends a declining REPLY. With
        /// a non-zero recurrenceId, the organizer's subject becomes "Cancelled: &lt;summary&gt;"
        /// through the isOccurrence flag.
        /// </summary>
        public EmailData CreateCancelOccurrenceEmailData(CalendarEvent calendarEvent, long recurrenceId)
        {
            EmailData emailData = null;

            Ical.Net.Calendar calendar = this.calNetAdapterFactory.CreateAdapter(calendarEvent);

            if (this.IsSenderOrganizer(calendar.GetOrganizer()))
            {
                calendar.Method = "CANCEL";
                Ical.Net.CalendarComponents.CalendarEvent iCalendarEvent = calendar.Events.First();
                iCalendarEvent.Status = "CANCELLED";

                iCalendarEvent.SetRecurrenceId(calendarEvent, recurrenceId);

                // Captured before Start is overwritten, so End can be rebuilt with the event's
                // original length.
                var eventDuration = iCalendarEvent.EffectiveDuration;

                // The occurrence start is taken from the RECURRENCE-ID just set, then moved into
                // the event's start zone when it has one.
                iCalendarEvent.Start = iCalendarEvent.RecurrenceId;
                if (calendarEvent.StartDateTimeZoneId != null)
                {
                    iCalendarEvent.Start = iCalendarEvent.Start.ToTimeZone(calendarEvent.StartDateTimeZoneId);
                }

                iCalendarEvent.End = iCalendarEvent.Start.Add(eventDuration);
                if (calendarEvent.EndDateTimeZoneId != null)
                {
                    iCalendarEvent.End = iCalendarEvent.End.ToTimeZone(calendarEvent.EndDateTimeZoneId);
                }

                EmailAddress organizerEmailAddress = this.GetOrganizerEmailAddress(calendar);
                IEnumerable<EmailAddress> attendeeEmailAddresses = this.GetAttendeesWithoutOrganizer(calendar);
                if (organizerEmailAddress != null && attendeeEmailAddresses != null && attendeeEmailAddresses.Any())
                {
                    emailData = this.CreateEmailData(
                        calendar,
                        organizerEmailAddress,
                        attendeeEmailAddresses,
                        false,
                        recurrenceId != 0);
                }
            }
            else if (this.IsSenderAttendee(calendarEvent))
            {
                calendarEvent.RecurrenceIdTimeZoneId = "UTC";
                calendarEvent.RecurrenceId = recurrenceId;

                // Event length in ticks. For example, an event from 10:00 to 11:00 with an
                // occurrence at 10:00 on a later day gets StartDate 10:00 and EndDate 11:00 on
                // that day.
                long offsetFromDatesToUtc = calendarEvent.EndDate - calendarEvent.StartDate;
                calendarEvent.StartDate = recurrenceId;
                calendarEvent.EndDate = calendarEvent.StartDate + offsetFromDatesToUtc;

                string email = this.accountEmailAddressService.GetCurrentAccountEmailAddress();
                CalendarAttendee targetAttendee = calendarEvent.Attendees.First(a => a.EmailEquals(email));
                targetAttendee.ParticipationStatusEnum = ParticipationStatus.Declined;
                emailData = this.CreateReplyEmailData(new EventDataset(new CalendarEvent[] { calendarEvent }), email);
            }

            return emailData;
        }

        /// <summary>
        /// The organizer answers a proposed new time. The caller's event is placed in a fresh
        /// DECLINECOUNTER calendar, and a non-blank comment is appended to that same event object.
        /// The sender name comes from the account service but the address from accountEmail. The
        /// subject becomes "Proposal Declined: &lt;summary&gt;".
        /// </summary>
        public EmailData CreateDeclineCounter(Ical.Net.CalendarComponents.CalendarEvent iCalEvent, string comment,
            string proposerEmail, string proposerDisplayName, string accountEmail)
        {
            string accountDisplayName = this.accountEmailAddressService.GetCurrentAccountDisplayName();

            Ical.Net.Calendar calendar = new Ical.Net.Calendar();
            calendar.Method = "DECLINECOUNTER";
            if (!string.IsNullOrWhiteSpace(comment))
            {
                iCalEvent.Comments.Add(comment);
            }

            calendar.Events.Add(iCalEvent);

            EmailAddress senderEmailAdress = new EmailAddress()
            {
                Name = accountDisplayName,
                Address = accountEmail
            };

            EmailAddress receiverEmailAdress = new EmailAddress()
            {
                Address = proposerEmail,
                Name = proposerDisplayName
            };

            return this.CreateEmailData(calendar, senderEmailAdress, receiverEmailAdress);
        }

        /// <summary>
        /// An attendee proposes new times to the organizer. It builds a fresh COUNTER calendar, not
        /// the adapter's output, with time zones, non-organizer attendees, the proposed
        /// DTSTART/DTEND, and X-MS-OLK-ORIGINALSTART/END holding the times being replaced. It
        /// ensures the current account is an attendee so it can be the sender. If the account email
        /// is null, the sender stays null and CreateEmailData throws.
        /// </summary>
        public EmailData CreateCounterEmailData(CalendarEvent calendarEvent, long newStartTime, long newEndTime, long recurrenceId, bool convertRecurrenceIdToZonedTime)
        {
            Ical.Net.Calendar calendar = new Ical.Net.Calendar();
            if (calendarEvent.StartDateTimeZoneId != null)
            {
                calendar.AddTimeZone(calendarEvent.StartDateTimeZoneId);
            }

            // The end zone is added only when it differs from the start zone, so the same
            // VTIMEZONE is not emitted twice.
            if (calendarEvent.EndDateTimeZoneId != null && calendarEvent.EndDateTimeZoneId != calendarEvent.StartDateTimeZoneId)
            {
                calendar.AddTimeZone(calendarEvent.EndDateTimeZoneId);
            }

            // Guarantees at least one time zone: a floating event gets a UTC zone.
            if (!calendar.TimeZones.Any())
            {
                calendar.AddTimeZone(TimeZoneInfo.Utc.Id);
            }

            Ical.Net.CalendarComponents.CalendarEvent iCalendarEvent = new Ical.Net.CalendarComponents.CalendarEvent();

            // New attendees from CalendarEvent
            IEnumerable<CalendarAttendee> attendees = calendarEvent.Attendees.Where(a => !a.EmailEquals(calendarEvent.GetOrganizerEmail()));
            foreach (CalendarAttendee attendee in attendees)
            {
                // An unset status is sent as the NeedsAction description; any other status keeps
                // its stored string.
                string participationStatus = attendee.ParticipationStatusEnum ==
                                             ParticipationStatus.None
                    ? ParticipationStatus.NeedsAction.GetDescription()
                    : attendee.ParticipationStatus;
                iCalendarEvent.Attendees.Add(new Attendee()
                {
                    Value = new Uri(attendee.Address),
                    CommonName = attendee.DisplayName,
                    ParticipationStatus = participationStatus
                });
            }

            CalDateTime originalStart = this.GetCalDateTimeInTimeZone(
                calendarEvent.StartDate,
                calendarEvent.StartDateTimeZoneId);

            CalDateTime originalEnd = this.GetCalDateTimeInTimeZone(
                calendarEvent.EndDate,
                calendarEvent.EndDateTimeZoneId);

            iCalendarEvent.DtStart = this.GetCalDateTimeInTimeZone(
                newStartTime,
                calendarEvent.StartDateTimeZoneId);

            iCalendarEvent.DtEnd = this.GetCalDateTimeInTimeZone(
                newEndTime,
                calendarEvent.EndDateTimeZoneId);

            iCalendarEvent.Uid = calendarEvent.ComponentIdentifier;
            iCalendarEvent.LastModified = null;

            // Summary is used as title in Outlook email.
            iCalendarEvent.Summary = calendarEvent.Summary;

            // Occurrence case: the original window is the occurrence, not the series start. For
            // example, a 30-minute event with recurrenceId at 09:00 UTC gives original start 09:00
            // and end 09:30 UTC, each converted into its own zone.
            if (recurrenceId != 0)
            {
                long intervalBetweenDates = calendarEvent.EndDate - calendarEvent.StartDate;

                DateTime recurrenceIdInUtc = new DateTime(recurrenceId, DateTimeKind.Utc);
                CalDateTime filterStart = this.GetCalDateTimeInTimeZone(
                    recurrenceId,
                    calendarEvent.StartDateTimeZoneId);
                CalDateTime filterEnd = this.GetCalDateTimeInTimeZone(
                    recurrenceId + intervalBetweenDates,
                    calendarEvent.EndDateTimeZoneId);

                // The flag chooses between the occurrence start in the event's zone and the raw
                // UTC instant for RECURRENCE-ID.
                if (convertRecurrenceIdToZonedTime)
                {
                    iCalendarEvent.RecurrenceId = filterStart;
                }
                else
                {
                    iCalendarEvent.RecurrenceId = new CalDateTime(recurrenceIdInUtc,
                    TimeZoneInfo.Utc.Id);
                }

                iCalendarEvent.AddProperty(new CalendarProperty("X-MS-OLK-ORIGINALSTART", filterStart));
                iCalendarEvent.AddProperty(new CalendarProperty("X-MS-OLK-ORIGINALEND", filterEnd));
            }
            else
            {
                iCalendarEvent.AddProperty(new CalendarProperty("X-MS-OLK-ORIGINALSTART", originalStart));
                iCalendarEvent.AddProperty(new CalendarProperty("X-MS-OLK-ORIGINALEND", originalEnd));
            }

            // Only a whole-series proposal carries recurrence rules; they are taken from a full
            // adapter conversion of the event and copied only when there is at least one.
            if (recurrenceId == 0)
            {
                Ical.Net.CalendarComponents.CalendarEvent tempEvent = this.calNetAdapterFactory
                    .CreateAdapter(new EventDataset(new List<CalendarEvent>() { calendarEvent })).Events.First();

                IList<Ical.Net.DataTypes.RecurrencePattern> recurrenceRules = tempEvent.RecurrenceRules;

                if (recurrenceRules.Count > 0)
                {
                    iCalendarEvent.RecurrenceRules = recurrenceRules;
                }
            }

            // The proposal's sequence is one past the stored one, for example 2 becomes 3.
            iCalendarEvent.Sequence = calendarEvent.ComponentSequence + 1;

            calendar.Events.Add(iCalendarEvent);

            calendar.Method = "COUNTER";

            // Must run before the sender lookup below; otherwise an account missing from the
            // attendee list would leave the sender null.
            this.AddCurrentEmailToAttendeesIfNotPresent(calendar, iCalendarEvent, calendarEvent);
            EmailAddress senderEmailAdress = this.GetCurrentEmailFromAttendees(calendar);

            EmailAddress receiverEmailAdress = new EmailAddress()
            {
                Address = calendarEvent.GetOrganizerEmail(),
                Name = calendarEvent.OrganizerDisplayName
            };

            return this.CreateEmailData(calendar, senderEmailAdress, receiverEmailAdress, false, recurrenceId != 0);
        }

        /// <summary>
        /// Treats ticks as a UTC instant. With a zone id, it converts the instant to that zone's
        /// wall time and tags it with the zone. Without one, it keeps the same clock value as an
        /// Unspecified, floating time.
        /// </summary>
        private CalDateTime GetCalDateTimeInTimeZone(long ticks, string timeZone)
        {
            CalDateTime calDateTime;
            if (timeZone != null)
            {
                calDateTime = new CalDateTime(new DateTime(ticks, DateTimeKind.Utc).FromUtc(timeZone), timeZone, true);
            }
            else
            {
                calDateTime = new CalDateTime(new DateTime(ticks, DateTimeKind.Unspecified), false);
            }

            return calDateTime;
        }

        /// <summary>
        /// Adds the current account to the iCalendar event as a Tentative required attendee with
        /// SCHEDULE-AGENT=CLIENT. The domain CalendarAttendee is built only to reuse its string
        /// forms of status, type and role. Nothing is added when the account email is null, and the
        /// domain event's attendee list is not changed.
        /// </summary>
        private void AddCurrentEmailToAttendeesIfNotPresent(Ical.Net.Calendar calendar, Ical.Net.CalendarComponents.CalendarEvent iCalendarEvent, CalendarEvent calendarEvent)
        {
            if (this.GetCurrentEmailFromAttendees(calendar) == null)
            {
                string accountEmail = this.accountEmailAddressService.GetCurrentAccountEmailAddress();
                if (accountEmail != null)
                {
                    var attendee = new CalendarAttendee()
                    {
                        Address = "mailto:" + accountEmail,
                        DisplayName = this.accountEmailAddressService.GetCurrentAccountDisplayName(),
                        RoleEnum = CalendarAttendeeRole.RequiredAttendee,
                        ParticipationStatusEnum = ParticipationStatus.Tentative,
                        SchedulerTypeEnum = AgentSchedulerType.Client,
                        TypeEnum = CalendarAttendeeType.Individual
                    };

                    var icalAttendee = new Attendee
                    {
                        Value = new Uri(attendee.Address),
                        CommonName = attendee.DisplayName,
                        ParticipationStatus = attendee.ParticipationStatus,
                        Type = attendee.Type,
                        Role = attendee.Role,
                        Parameters = { { "SCHEDULE-AGENT", "CLIENT" } }
                    };

                    iCalendarEvent.Attendees.Add(icalAttendee);
                }
            }
        }

        /// <summary>
        /// False when no account email is configured; otherwise it is true when the organizer's
        /// address matches the account under EmailEquals.
        /// </summary>
        private bool IsSenderOrganizer(Ical.Net.DataTypes.Organizer organizer)
        {
            bool senderIsOrganizer = false;
            string accountEmail = this.accountEmailAddressService.GetCurrentAccountEmailAddress();
            if (accountEmail != null)
            {
                senderIsOrganizer = organizer.EmailEquals(accountEmail);
            }

            return senderIsOrganizer;
        }

        /// <summary>
        /// Same rule as IsSenderOrganizer, but true when any attendee of the domain event matches.
        /// </summary>
        private bool IsSenderAttendee(CalendarEvent calendarEvent)
        {
            bool senderIsAttendee = false;
            string accountEmail = this.accountEmailAddressService.GetCurrentAccountEmailAddress();
            if (accountEmail != null)
            {
                senderIsAttendee = calendarEvent.Attendees.Any(a => a.EmailEquals(accountEmail));
            }

            return senderIsAttendee;
        }

        /// <summary>
        /// Always returns a new object; Address and Name may still be null when the organizer
        /// carries none.
        /// </summary>
        private EmailAddress GetOrganizerEmailAddress(Ical.Net.Calendar calendar)
        {
            string address = calendar.GetOrganizer().GetEmailAddress();
            string name = calendar.GetOrganizer().CommonName;

            EmailAddress emailAddress = new EmailAddress() { Address = address, Name = name };

            return emailAddress;
        }

        /// <summary>
        /// Finds the first attendee across all events whose address matches the current account.
        /// Returns null silently when there is no account email. Returns null with four error log
        /// lines, listing the account, organizer and attendee addresses, when no attendee matches.
        /// </summary>
        private EmailAddress GetCurrentEmailFromAttendees(Ical.Net.Calendar calendar)
        {
            EmailAddress emailAddress = null;
            string accountEmail = this.accountEmailAddressService.GetCurrentAccountEmailAddress();
            if (accountEmail != null)
            {
                Attendee attendee = calendar.Events.SelectMany(e => e.Attendees)
                    .FirstOrDefault(a => a.EmailEquals(accountEmail));
                if (attendee != null)
                {
                    emailAddress = new EmailAddress()
                    {
                        Address = attendee.GetEmailAddress(),
                        Name = attendee.CommonName
                    };
                }
                else
                {
                    string attendeeAddresses = string.Join(", ", calendar.Events.SelectMany(e => e.Attendees).Select(a => a.GetEmailAddress()));

                    this.logger.LogError("No OSM account is associated to the event.");
                    this.logger.LogError($"OSM account associated with ICalendar account: {accountEmail}");
                    this.logger.LogError($"Event organizer: {calendar.GetOrganizer()?.GetEmailAddress()}");
                    this.logger.LogError($"Attendees: {attendeeAddresses}");
                }
            }

            return emailAddress;
        }

        /// <summary>
        /// Lazy iterator: nothing runs until enumeration, and each enumeration (the callers' Any,
        /// then ToList in CreateEmailData) rebuilds the objects. An attendee present in several
        /// events is listed once per event.
        /// </summary>
        private IEnumerable<EmailAddress> GetAttendeesWithoutOrganizer(Ical.Net.Calendar calendar)
        {
            Ical.Net.DataTypes.Organizer organizer = calendar.GetOrganizer();
            IEnumerable<EmailAddress> attendees = calendar.Events.SelectMany(e => e.Attendees)
                .Where(e => !e.EmailEquals(organizer.GetEmailAddress()))
                .Select(e => new EmailAddress()
                {
                    Address = e.GetEmailAddress(),
                    Name = e.CommonName
                });
            foreach (var attendee in attendees)
            {
                yield return attendee;
            }
        }

        /// <summary>
        /// Single-recipient form; it wraps the address in a list and delegates.
        /// </summary>
        private EmailData CreateEmailData(Ical.Net.Calendar calendar, EmailAddress from, EmailAddress to,
            bool isUpdate = false, bool isOccurrence = false, ParticipationStatus replyingAttendeeStatus = ParticipationStatus.None)
        {
            return this.CreateEmailData(calendar, from, new List<EmailAddress>() { to }, isUpdate, isOccurrence, replyingAttendeeStatus);
        }

        /// <summary>
        /// Turns a prepared calendar into EmailData. It rejects a null calendar or sender, and a
        /// null or empty recipient list, with ArgumentNullException. The caller must set
        /// calendar.Method first, because the subject, body choice and attachment part all read it.
        /// </summary>
        private EmailData CreateEmailData(Ical.Net.Calendar calendar, EmailAddress from, IEnumerable<EmailAddress> to,
            bool isUpdate = false, bool isOccurrence = false, ParticipationStatus replyingAttendeeStatus = ParticipationStatus.None)
        {
            if (calendar == null)
            {
                throw new ArgumentNullException(nameof(calendar));
            }

            if (from == null)
            {
                throw new ArgumentNullException(nameof(from));
            }

            if (to == null || !to.Any())
            {
                throw new ArgumentNullException(nameof(to));
            }

            ExtendedCalendarSerializer serializer = new ExtendedCalendarSerializer();
            string serializedCalendar = serializer.SerializeToString(calendar);

            Encoding currentEncoding = Encoding.UTF8;
            // The UTF-8 bytes of the serialized text back the attachment; the stream starts at
            // position 0 so readers get the whole calendar.
            MemoryStream attachmentStream = new MemoryStream(currentEncoding.GetBytes(serializedCalendar));
            attachmentStream.Position = 0;

            string subject = this.GenerateEmailSubject(calendar, isUpdate, isOccurrence, replyingAttendeeStatus);

            string description = calendar.GetDescription(this.descriptionFormatter);
            string bodyText = string.Empty;
            // A REQUEST body comes from the formatted description, and an empty description leaves
            // the body empty. Every other method uses the calendar comment, or no body when it is
            // null.
            if (calendar.Method == "REQUEST" && !string.IsNullOrEmpty(description))
            {
                bodyText = iCalendarProperties.GetAlternativeDescriptionHtml(description, true);
            }
            else if (calendar.Method != "REQUEST")
            {
                string comment = calendar.GetComment();
                if (comment != null)
                {
                    bodyText = iCalendarProperties.GetAlternativeDescriptionHtml(comment, true);
                }
            }

            // The same address serves as both Sender and From.
            EmailData emailData = new EmailData()
            {
                Subject = subject,
                Body = bodyText,
                Sender = new List<EmailAddress>() { from },
                From = new List<EmailAddress>() { from },
                To = to.ToList(),
            };

            // The part is labeled with the calendar's Method, and its charset matches the encoding
            // used for the bytes.
            CalendarPart attachmentPart = new CalendarPart(calendar.Method)
            {
                Content = attachmentStream,
                Charset = currentEncoding
            };
            emailData.AddPart(attachmentPart);

            return emailData;
        }

        /// <summary>
        /// The subject is the calendar summary with a prefix chosen by Method. For example, a REPLY
        /// with Accepted status and summary "Review" gives "Invitation Accepted: Review", and a
        /// REPLY with NeedsAction gives "Invitation Reply: Review". CANCEL gets "Cancelled" only
        /// for occurrences. ADD and any other method keep the bare summary.
        /// </summary>
        private string GenerateEmailSubject(Ical.Net.Calendar calNetCalendar, bool isUpdate = false, bool isOccurrence = false,
            ParticipationStatus replyingAttendeeStatus = ParticipationStatus.None)
        {
            string bodyText = calNetCalendar?.GetSummary() ?? string.Empty;
            string prefix = string.Empty;
            // Method is read without a null check; this method is only called from
            // CreateEmailData, which has already rejected a null calendar.
            switch (calNetCalendar.Method)
            {
                case "REQUEST":
                {
                    if (isUpdate)
                    {
                        prefix = "Meeting Update";
                    }
                    else
                    {
                        prefix = "Invitation";
                    }
                }
                break;

                case "REPLY":
                    prefix = "Invitation Reply";
                    if (replyingAttendeeStatus == ParticipationStatus.Accepted)
                    {
                        prefix = "Invitation Accepted";
                    }
                    else if (replyingAttendeeStatus == ParticipationStatus.Tentative)
                    {
                        prefix = "Invitation Tentatively Accepted";
                    }
                    else if (replyingAttendeeStatus == ParticipationStatus.Declined)
                    {
                        prefix = "Invitation Declined";
                    }

                    break;

                case "CANCEL":
                {
                    if (isOccurrence)
                    {
                        prefix = "Cancelled";
                    }

                    break;
                }

                case "COUNTER":
                {
                    prefix = "New Time Proposed";
                }
                break;
                case "DECLINECOUNTER":
                {
                    prefix = "Proposal Declined";
                }
                break;

                case "ADD":
                    break;
            }

            // An empty prefix leaves the summary unchanged; an empty summary with a prefix still
            // yields, for example, "Invitation: ".
            if (!string.IsNullOrEmpty(prefix))
            {
                bodyText = prefix + ": " + bodyText;
            }

            return bodyText;
        }
    }
}
