/*
 * Builds extra headers for a message. When the account's calendar settings enable
 * ForwardEventAddMailHeader and the message has a calendar part, it returns one X-OSM-ImipForward
 * header holding the id of the matching local calendar event. That event is found by the Uid and
 * RecurrenceId of the first event in the part. If it does not exist, it is first created as a
 * meeting in the default calendar folder. In all other cases the method returns null, not an empty
 * dictionary.
 */
using System.Linq;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Mail.Core;
using OfficeSuite.Calendar.Core;
using System.Collections.Generic;
using OfficeSuite.Organizer.Core.Interfaces;

namespace OfficeSuite.Organizer.Shell.Services
{
    internal class MailMessageAdditionalHeadersProvider : IMailMessageAdditionalHeadersProvider
    {
        private readonly IApplication application;

        public MailMessageAdditionalHeadersProvider(IApplication application)
        {
            this.application = application;
        }

        public IReadOnlyDictionary<string, string> GetAdditionalHeaders(Account account, ulong messageId)
        {
            Dictionary<string, string> additionalHeaderDictionary = null;

            var calendarAccount = application.GetAccount<ICalendarAccount>(account);
            // A missing calendar account makes the ?. chain null, and ?? false then treats it as
            // disabled.
            if (calendarAccount?.Settings.ForwardEventAddMailHeader ?? false)
            {
                var mailAccount = application.GetAccount<IMailAccount>(account);
                if (mailAccount != null)
                {
                    var calendarPart = mailAccount.MessageParts.GetCalendarParts(messageId).FirstOrDefault();
                    if (calendarPart != null)
                    {
                        // The id stays 0 when the part has no content or no events, or when no
                        // default folder exists. The header is still added with the value 0.
                        ulong forwardedEventId = 0;

                        // Try to parse message part
                        var calendarDto = mailAccount.MessageParts.GetCalendarPartContent(calendarPart.Id);
                        var dtoEvent = calendarDto?.Events.FirstOrDefault();
                        if (dtoEvent != null)
                        {
                            // Check if related meeting already exists
                            var calendarEvent = calendarAccount.Events.GetCalendarEvent(dtoEvent.Uid, dtoEvent.RecurrenceId);
                            if (calendarEvent == null)
                            {
                                // Create the meeting in the default meetings folder
                                var defaultFolder = calendarAccount.Folders.GetDefaultFolder();
                                if (defaultFolder != null)
                                {
                                    // The first event returned by CreateMeeting supplies the id
                                    // written to the header.
                                    calendarEvent = calendarAccount.Events.CreateMeeting(dtoEvent, defaultFolder.Id).FirstOrDefault();
                                    forwardedEventId = calendarEvent.Id;
                                }
                            }
                            else
                            {
                                forwardedEventId = calendarEvent.Id;
                            }
                        }

                        // The dictionary is created only once a calendar part is found, so
                        // messages without one get null.
                        additionalHeaderDictionary = new()
                        {
                            { "X-OSM-ImipForward", forwardedEventId.ToString() }
                        };
                    }
                }
            }

            return additionalHeaderDictionary;
        }
    }
}
