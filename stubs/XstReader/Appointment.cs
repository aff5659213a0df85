// Plain stand-in for XstReader's appointment and its recurrence and time-zone structures (see XstFile.cs):
// the members that the archive import reads.
using System;
using System.Collections.Generic;

namespace XstReader
{
    public class PstAppointment : PstItem
    {
        public static readonly PropertyGetters<PstAppointment> Mappers = new PropertyGetters<PstAppointment>();
        public static readonly GuidPropertyGetters<PstAppointment> GuidMappers = new GuidPropertyGetters<PstAppointment>();
        public static readonly GuidPropertyGetters<PstAppointment> ComponentIdGuidMappers = new GuidPropertyGetters<PstAppointment>();

        public PstAppointment(MapiItem item, XstFile file)
            : base(item, file)
        {
        }

        public static PstAppointment CreateAppointment(PstMessage message)
        {
            throw new NotSupportedException(XstFile.NotAvailable);
        }

        public string Uid { get; set; }
        public string Location { get; set; }
        public string SenderName { get; set; }
        public string SenderEmailAddress { get; set; }
        public Importance Importance { get; set; }
        public DateTime StartDateTime { get; set; }
        public DateTime EndDateTime { get; set; }
        public bool IsAllDayEvent { get; set; }
        public MeetingStatus MeetingStatus { get; set; }
        public bool IsReminderSet { get; set; }
        public int ReminderMinutesBeforeStart { get; set; }
        public uint AppointmentSequence { get; set; }
        public BusyStatus? BusyStatus { get; set; }
        public BusyStatus? IntendedBusyStatus { get; set; }
        public bool Recurring { get; set; }
        public byte[] Recurrence { get; set; }
        public bool IsException { get; set; }
        public DateTime? ExceptionReplaceDateTime { get; set; }
        public byte[] GlobalObjectId { get; set; }
        public uint? StartRecurrenceTime { get; set; }
        public bool HasExceptionalAttendees { get; set; }

        public TimeZoneInfo GetTimeZoneInfo()
        {
            throw new NotSupportedException(XstFile.NotAvailable);
        }

        public TimeZoneDefinitionStructure GetTimeZoneDefinitionStartDisplayStructure()
        {
            throw new NotSupportedException(XstFile.NotAvailable);
        }

        public TimeZoneDefinitionStructure GetTimeZoneDefinitionEndDisplayStructure()
        {
            throw new NotSupportedException(XstFile.NotAvailable);
        }
    }

    public class TimeZoneDefinitionStructure
    {
        public string KeyName { get; set; }
    }

    public static class RecurrenceHelper
    {
        public static RecurrencePatternStructure ParseRecurrencePattern(PstAppointment appointment)
        {
            throw new NotSupportedException(XstFile.NotAvailable);
        }
    }

    public class RecurrencePatternStructure
    {
        public RecurFrequency RecurFrequency { get; set; }
        public int Period { get; set; }
        public byte SpecificDayOfWeek { get; set; }
        public int SpecificDayOfMonth { get; set; }
        public OccurrenceType SpecificOccurrenceType { get; set; }
        public DayOfWeek FirstDayOfWeek { get; set; }
        public EndType EndType { get; set; }
        public int OccurrenceCount { get; set; }
        public DateTime? EndDate { get; set; }
        public int StartTimeOffset { get; set; }
        public List<DateTime> DeletedDates { get; set; }
        public List<ExceptionInfoStructure> ExceptionInfos { get; set; }
    }

    public class ExceptionInfoStructure
    {
        public DateTime StartDateTime { get; set; }
        public DateTime EndDateTime { get; set; }
        public DateTime OriginalStartDateTime { get; set; }
        public ModifiedItemType OverrideFlags { get; set; }
        public Dictionary<ModifiedItemType, object> ModifiedValues { get; } = new Dictionary<ModifiedItemType, object>();
    }
}
