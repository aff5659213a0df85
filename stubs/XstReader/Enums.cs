// Plain stand-in for XstReader's enumerations (see XstFile.cs): the names that the archive import uses.
using System;

namespace XstReader
{
    public enum Gender { Unspecified, Female, Male }

    public enum Sensitivity { Normal, Personal, Private, Confidential }

    public enum Importance { Low, Normal, High }

    [Flags]
    public enum MessageFlags { MSGFLAG_READ = 0x1, MSGFLAG_UNMODIFIED = 0x2, MSGFLAG_SUBMIT = 0x4, MSGFLAG_UNSENT = 0x8 }

    public enum FlagStatus { None, Complete, MarkedAsReminder }

    public enum LastVerbExecuted { olReplyToSender = 102, olReplyToAll = 103, olForward = 104 }

    public enum RecipientType { Originator, To, Cc, Bcc }

    public enum DisplayType { LocalMailUser, DistributionList, Forum, Agent, Organization, PrivateDistributionList, RemoteMailUser, MultiValueDistributionList }

    public enum RecipientTrackStatus { None, Organized, Tentative, Accepted, Declined, NotResponded }

    public enum BusyStatus { Free, Tentative, Busy, OutOfOffice, WorkingElsewhere }

    [Flags]
    public enum MeetingStatus { NonMeeting = 0x0, Meeting = 0x1, Received = 0x2, Cancelled = 0x4 }

    public enum AttachMethods { None, ByValue, ByReference, ByRefResolve, ByRefOnly, EmbeddedMessage, Ole, Mshidden }

    public enum AttachmentFlags { None, InvitationMessage }

    public enum RecurFrequency { Daily, Weekly, Monthly, Yearly }

    public enum OccurrenceType { OccurFirst = 1, OccurSecond, OccurThird, OccurFourth, OccurFifth }

    public enum EndType { END_BY_DATE, END_AFTER_N_OCCURRENCES, NEVER_END }

    [Flags]
    public enum ModifiedItemType
    {
        Subject = 0x1,
        MeetingType = 0x2,
        ReminderDelta = 0x4,
        ReminderSet = 0x8,
        Location = 0x10,
        BusyStatus = 0x20,
        Attachment = 0x40,
        ExceptionAllDayEvent = 0x80,
        AppointmentColor = 0x100,
        ConferencingCheck = 0x200,
    }
}
