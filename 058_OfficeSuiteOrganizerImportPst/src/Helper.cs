/*
 * Turns data read from a PST file into the calendar and import types: attendees from recipients,
 * status and busy-time mappings, message bodies from RTF to HTML, a weekday bitmask to a weekday
 * list, and a folder's content kind. Every method is static and shares no state, so they can be
 * called in any order. The event factory calls TryCreateAttendee once per recipient and
 * BusyStatusToScheduleTransparency for the busy fields. GetAttendees does the same recipient
 * filtering as TryCreateAttendee, but always sets the status to Tentative and RSVP to false.
 */
using QuareFen.Formats.Rtf;
using QuareFen.Formats.Rtf.Logging;
using QuareFen.Formats.Rtf.Parser;
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Enums;
using XstReader;

namespace OfficeSuite.Organizer.Import.Pst;

internal static class Helper
{
    /// <summary>
    /// Builds one attendee per recipient that has a known display type, a To, Cc or Bcc recipient
    /// type, and an address that parses as a mailto URI. Any other recipient is skipped without an
    /// error, so the list can be shorter than item.Recipients or empty.
    /// </summary>
    public static List<CalendarAttendee> GetAttendees(PstItem item)
    {
        List<CalendarAttendee> attendees = new List<CalendarAttendee>();
        foreach (var recipient in item.Recipients)
        {
            CalendarAttendeeType attendeeType;
            // People (local, remote and agent users) become Individual. Distribution lists and
            // organizations become Resource. Any other display type skips the recipient through
            // continue, which moves on to the next foreach iteration.
            switch (recipient.DisplayType)
            {
                case DisplayType.LocalMailUser:
                case DisplayType.Agent:
                case DisplayType.RemoteMailUser:
                    attendeeType = CalendarAttendeeType.Individual;
                    break;
                case DisplayType.DistributionList:
                case DisplayType.MultiValueDistributionList:
                case DisplayType.Organization:
                case DisplayType.PrivateDistributionList:
                    attendeeType = CalendarAttendeeType.Resource;
                    break;
                default:
                    continue;
            }

            CalendarAttendeeRole attendeeRole;
            // To recipients are given the OrganizingAttendee role, and Cc and Bcc recipients
            // RequiredAttendee.
            switch (recipient.RecipientType)
            {
                case RecipientType.To:
                    attendeeRole = CalendarAttendeeRole.OrganizingAttendee;
                    break;
                case RecipientType.Cc:
                case RecipientType.Bcc:
                    attendeeRole = CalendarAttendeeRole.RequiredAttendee;
                    break;
                default:
                    continue;
            }

            ParticipationStatus participationStatus = ParticipationStatus.Tentative;

            // When the address type is EX, the SMTP address is used instead of EmailAddress. A
            // null address is replaced by an empty string before "mailto:" is prepended.
            string mail = recipient.AddressType == "EX" ? recipient.SmtpAddress : recipient.EmailAddress;
            Uri mailToUri;
            if (Uri.TryCreate("mailto:" + (mail ?? string.Empty), UriKind.Absolute, out mailToUri))
            {
                CalendarAttendee participant = new CalendarAttendee
                {
                    DisplayName = recipient.DisplayName,
                    Address = mailToUri.ToString(),
                    TypeEnum = attendeeType,
                    RoleEnum = attendeeRole,
                    ParticipationStatusEnum = participationStatus,
                    Rsvp = false,
                    DelegatedFrom = null,
                    DelegatedTo = null,
                    SentBy = null
                };
                
                attendees.Add(participant);
            }
        }

        return attendees;
    }
    
    /// <summary>
    /// Returns null instead of skipping. Both switches always run and set hasError, so a failure in
    /// either one, or a failed URI parse, makes the result null. A null display name becomes an
    /// empty string. Unlike GetAttendees, the participation status comes from the recipient's
    /// tracking status, and Rsvp is set to true.
    /// </summary>
    public static CalendarAttendee? TryCreateAttendee(Recipient recipient)
    {
        CalendarAttendee? attendee = null;
        
        CalendarAttendeeType attendeeType = CalendarAttendeeType.Unknown;
        bool hasError = false;
        
        switch (recipient.DisplayType)
        {
            case DisplayType.LocalMailUser:
            case DisplayType.Agent:
            case DisplayType.RemoteMailUser:
                attendeeType = CalendarAttendeeType.Individual;
                break;
            case DisplayType.DistributionList:
            case DisplayType.MultiValueDistributionList:
            case DisplayType.Organization:
            case DisplayType.PrivateDistributionList:
                attendeeType = CalendarAttendeeType.Resource;
                break;
            default:
                hasError = true;
                break;
        }

        CalendarAttendeeRole attendeeRole = CalendarAttendeeRole.None;
        switch (recipient.RecipientType)
        {
            case RecipientType.To:
                attendeeRole = CalendarAttendeeRole.OrganizingAttendee;
                break;
            case RecipientType.Cc:
            case RecipientType.Bcc:
                attendeeRole = CalendarAttendeeRole.RequiredAttendee;
                break;
            default:
                hasError = true;
                break;
        }

        // The address is only looked at when both the type and the role mapped. Their fallback
        // values, Unknown and None, are therefore never stored.
        if (!hasError)
        {
            string mail = recipient.AddressType == "EX" ? recipient.SmtpAddress : recipient.EmailAddress;
            Uri mailToUri;
            if (Uri.TryCreate("mailto:" + (mail ?? string.Empty), UriKind.Absolute, out mailToUri))
            {
                attendee = new CalendarAttendee()
                {
                    DisplayName = recipient.DisplayName ?? string.Empty,
                    Address = mailToUri.ToString(),
                    TypeEnum = attendeeType,
                    RoleEnum = attendeeRole,
                    ParticipationStatusEnum = RecipientTrackStatusToAttendeePartStatus(recipient.TrackStatus),
                    Rsvp = true,
                    DelegatedFrom = null,
                    DelegatedTo = null,
                    SentBy = null
                };
            }
        }

        return attendee;
    }

    /// <summary>
    /// Only Tentative, Accepted and Declined have a matching status. Every other tracking status,
    /// including none, maps to ParticipationStatus.None.
    /// </summary>
    private static ParticipationStatus RecipientTrackStatusToAttendeePartStatus(RecipientTrackStatus trackStatus)
    {
        return trackStatus switch
        {
            RecipientTrackStatus.Tentative => ParticipationStatus.Tentative,
            RecipientTrackStatus.Accepted => ParticipationStatus.Accepted,
            RecipientTrackStatus.Declined => ParticipationStatus.Declined,
            _ => ParticipationStatus.None
        };
    }
    
    /// <summary>
    /// Out of office maps to OutOfOffice and working elsewhere to its own value; any unlisted status
    /// becomes None.
    /// </summary>
    public static EventTransparency BusyStatusToScheduleTransparency(BusyStatus status)
    {
        // Busy maps to Opaque, Free to Transparent and Tentative to Tentative. The checks run in
        // order, and the first match wins.
        return
            status == BusyStatus.Busy ? EventTransparency.Opaque :
            status == BusyStatus.Free ? EventTransparency.Transparent :
            status == BusyStatus.OutOfOffice ? EventTransparency.OutOfOffice :
            status == BusyStatus.Tentative ? EventTransparency.Tentative :
            status == BusyStatus.WorkingElsewhere ? EventTransparency.WorkingElsewhere :
            EventTransparency.None;
    }

    /// <summary>
    /// Unpacks the compressed RTF bytes, decodes them with the given encoding, and converts the RTF
    /// to HTML. The result is an empty string when the text is empty, when the first line contains
    /// "fromtext", or when the converter throws an RtfException.
    /// </summary>
    public static string ConvertRtfToHtml(byte[] bodyRtf, System.Text.Encoding encoding)
    {
        byte[] unpackedRtf = RtfToHtml.CLZF.DecompressRtf(bodyRtf);
        string rtf = encoding.GetString(unpackedRtf);
        string htmlBody = string.Empty;

        bool htmlHeader = true;
        bool fromText = false;
        // Only the first line, up to the first newline, is checked for markers. With no newline,
        // htmlHeader stays true and the whole text is converted as HTML-derived RTF.
        if (!string.IsNullOrEmpty(rtf))
        {
            int n = rtf.IndexOf('\n');
            if (n >= 0)
            {
                // A body marked "fromtext" sets fromText, which skips the conversion, so htmlBody
                // stays empty.
                if (rtf.Substring(0, n).Contains("fromtext"))
                {
                    rtf = null;
                    fromText = true;
                }
                else if (!rtf.Substring(0, n).Contains("fromhtml"))
                {
                    htmlHeader = false; // plain rtf
                }
            }
            
            if (!fromText)
            {
                // NUL characters are removed before parsing. A parse failure is swallowed, so
                // callers get an empty string rather than an exception.
                try
                {
                    var formatter = new RtfToHtml.PstRtfToHtmlConverter(new NullLogger(), rtf?.Replace("\0", ""), htmlHeader);
                    htmlBody = formatter.Convert();
                }
                catch (RtfException)
                {
                }
            }
        }

        return htmlBody;
    }

    /// <summary>
    /// Bit 0 is Sunday and bit 6 is Saturday; bit 7 is ignored. Days are added from Saturday down
    /// to Sunday, each with the same weekOrder. For example, mask 0x22 (bits 1 and 5) with
    /// weekOrder 2 gives [Friday 2, Monday 2], and mask 0 gives an empty array.
    /// </summary>
    public static WeekDay[] GetWeekDaysFromMask(byte recurrenceSpecificDayOfWeek, int weekOrder = 0)
    {
        List<WeekDay> weekDays = new List<WeekDay>();
        if ((recurrenceSpecificDayOfWeek & (1 << 6)) != 0) // NOTE bit 7 = Saturday = 0x00000040
        {
            weekDays.Add(new WeekDay(DayOfWeek.Saturday, weekOrder));
        }

        if ((recurrenceSpecificDayOfWeek & (1 << 5)) != 0) // NOTE bit 6 = Friday = 0x00000020
        {
            weekDays.Add(new WeekDay(DayOfWeek.Friday, weekOrder));
        }

        if ((recurrenceSpecificDayOfWeek & (1 << 4)) != 0) // NOTE bit 5 = Thursday = 0x00000010
        {
            weekDays.Add(new WeekDay(DayOfWeek.Thursday, weekOrder));
        }

        if ((recurrenceSpecificDayOfWeek & (1 << 3)) != 0) // NOTE bit 4 = Wednesday = 0x00000008
        {
            weekDays.Add(new WeekDay(DayOfWeek.Wednesday, weekOrder));
        }

        if ((recurrenceSpecificDayOfWeek & (1 << 2)) != 0) // NOTE bit 3 = Tuesday = 0x00000004
        {
            weekDays.Add(new WeekDay(DayOfWeek.Tuesday, weekOrder));
        }

        if ((recurrenceSpecificDayOfWeek & (1 << 1)) != 0) // NOTE bit 2 = Monday = 0x00000002
        {
            weekDays.Add(new WeekDay(DayOfWeek.Monday, weekOrder));
        }

        if ((recurrenceSpecificDayOfWeek & (1 << 0)) != 0) // NOTE bit 1 = Sunday = 0x00000001
        {
            weekDays.Add(new WeekDay(DayOfWeek.Sunday, weekOrder));
        }

        return weekDays.ToArray();
    }
    /// <summary>
    /// First checks the folder's container class, then the message class of its first item, and
    /// falls back to Mail. Both checks use exact, case-sensitive string equality, so a longer class
    /// such as "IPM.Note.SMIME" or "IPF.Contact.Other" matches nothing and moves on to the next
    /// check.
    /// </summary>
    public static FolderType DetermineFolderType(XstReader.Folder folder)
    {
        // A container class that matches none of the listed classes falls through to the item
        // check instead of returning.
        if (!string.IsNullOrEmpty(folder.ContainerClass))
        {
            if (folder.ContainerClass.Equals("IPF.Appointment"))
            {
                return FolderType.Event;
            }
            else if (folder.ContainerClass.Equals("IPF.Contact"))
            {
                return FolderType.Contact;
            }
            else if (folder.ContainerClass.Equals("IPF.Contact.MOC.QuickContacts"))
            {
                return FolderType.Contact;
            }
            else if (folder.ContainerClass.Equals("IPF.Contact.MOC.ImContactList"))
            {
                return FolderType.Contact;
            }
            else if (folder.ContainerClass.Equals("IPF.Journal"))
            {
                // Journal folders are handled as Mail.
                return FolderType.Mail;
            }
            else if (folder.ContainerClass.Equals("IPF.Note"))
            {
                return FolderType.Mail;
            }
            else if (folder.ContainerClass.Equals("IPF.Imap"))
            {
                return FolderType.Mail;
            }
            else if (folder.ContainerClass.Equals("IPF.StickyNote"))
            {
                return FolderType.Note;
            }
            else if (folder.ContainerClass.Equals("IPF.Task"))
            {
                return FolderType.Task;
            }
            else if (folder.ContainerClass.Equals("IPF.Appointment.Birthday"))
            {
                return FolderType.Event;
            }
        }
        
        // Only the first item is checked, so a folder with mixed item kinds is classified by that
        // item alone. A null first item is treated as Mail.
        if (folder.Items.Count > 0)
        {
            var firstItem = folder.Items.FirstOrDefault();
            
            if (firstItem == null)
            {
                return FolderType.Mail; 
            }
            
            if (firstItem.MessageClass == "IPM.Note")
            {
                return FolderType.Mail;
            }
            else if (firstItem.MessageClass == "IPM.Contact")
            {
                return FolderType.Contact;
            }
            else if (firstItem.MessageClass == "IPM.Appointment")
            {
                return FolderType.Event;
            }
            else if (firstItem.MessageClass == "IPM.StickyNote")
            {
                return FolderType.Note;
            }
            else if (firstItem.MessageClass == "IPM.Task")
            {
                return FolderType.Task;
            }
        }
        
        // Empty folders and unrecognised classes end up here.
        return FolderType.Mail;
    }
}
