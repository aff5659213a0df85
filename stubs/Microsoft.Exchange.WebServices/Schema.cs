// Stand-in for the Exchange Web Services client: the property schemas and enumerations that the suite's Exchange code names.
// Each definition carries only its name; no server is reached.
namespace Microsoft.Exchange.WebServices.Data
{
    public static class AppointmentSchema
    {
        public static readonly PropertyDefinition AppointmentSequenceNumber = new("AppointmentSequenceNumber");
        public static readonly PropertyDefinition AppointmentState = new("AppointmentState");
        public static readonly PropertyDefinition AppointmentType = new("AppointmentType");
        public static readonly PropertyDefinition DeletedOccurrences = new("DeletedOccurrences");
        public static readonly PropertyDefinition End = new("End");
        public static readonly PropertyDefinition EndTimeZone = new("EndTimeZone");
        public static readonly PropertyDefinition ICalDateTimeStamp = new("ICalDateTimeStamp");
        public static readonly PropertyDefinition ICalRecurrenceId = new("ICalRecurrenceId");
        public static readonly PropertyDefinition ICalUid = new("ICalUid");
        public static readonly PropertyDefinition IsAllDayEvent = new("IsAllDayEvent");
        public static readonly PropertyDefinition IsOnlineMeeting = new("IsOnlineMeeting");
        public static readonly PropertyDefinition IsRecurring = new("IsRecurring");
        public static readonly PropertyDefinition JoinOnlineMeetingUrl = new("JoinOnlineMeetingUrl");
        public static readonly PropertyDefinition LegacyFreeBusyStatus = new("LegacyFreeBusyStatus");
        public static readonly PropertyDefinition Location = new("Location");
        public static readonly PropertyDefinition ModifiedOccurrences = new("ModifiedOccurrences");
        public static readonly PropertyDefinition MyResponseType = new("MyResponseType");
        public static readonly PropertyDefinition OnlineMeetingSettings = new("OnlineMeetingSettings");
        public static readonly PropertyDefinition OptionalAttendees = new("OptionalAttendees");
        public static readonly PropertyDefinition Organizer = new("Organizer");
        public static readonly PropertyDefinition OriginalStart = new("OriginalStart");
        public static readonly PropertyDefinition Recurrence = new("Recurrence");
        public static readonly PropertyDefinition RequiredAttendees = new("RequiredAttendees");
        public static readonly PropertyDefinition Resources = new("Resources");
        public static readonly PropertyDefinition Start = new("Start");
        public static readonly PropertyDefinition StartTimeZone = new("StartTimeZone");
        public static readonly PropertyDefinition TimeZone = new("TimeZone");
    }

    public static class ContactSchema
    {
        public static readonly PropertyDefinition AssistantName = new("AssistantName");
        public static readonly PropertyDefinition AssistantPhone = new("AssistantPhone");
        public static readonly PropertyDefinition Birthday = new("Birthday");
        public static readonly PropertyDefinition BusinessAddressCity = new("BusinessAddressCity");
        public static readonly PropertyDefinition BusinessAddressCountryOrRegion = new("BusinessAddressCountryOrRegion");
        public static readonly PropertyDefinition BusinessAddressPostalCode = new("BusinessAddressPostalCode");
        public static readonly PropertyDefinition BusinessAddressState = new("BusinessAddressState");
        public static readonly PropertyDefinition BusinessAddressStreet = new("BusinessAddressStreet");
        public static readonly PropertyDefinition BusinessFax = new("BusinessFax");
        public static readonly PropertyDefinition BusinessHomePage = new("BusinessHomePage");
        public static readonly PropertyDefinition BusinessPhone = new("BusinessPhone");
        public static readonly PropertyDefinition BusinessPhone2 = new("BusinessPhone2");
        public static readonly PropertyDefinition Callback = new("Callback");
        public static readonly PropertyDefinition CarPhone = new("CarPhone");
        public static readonly PropertyDefinition Children = new("Children");
        public static readonly PropertyDefinition Companies = new("Companies");
        public static readonly PropertyDefinition CompanyMainPhone = new("CompanyMainPhone");
        public static readonly PropertyDefinition CompanyName = new("CompanyName");
        public static readonly PropertyDefinition CompleteName = new("CompleteName");
        public static readonly PropertyDefinition Department = new("Department");
        public static readonly PropertyDefinition DisplayName = new("DisplayName");
        public static readonly PropertyDefinition EmailAddress1 = new("EmailAddress1");
        public static readonly PropertyDefinition EmailAddress2 = new("EmailAddress2");
        public static readonly PropertyDefinition EmailAddress3 = new("EmailAddress3");
        public static readonly PropertyDefinition FileAs = new("FileAs");
        public static readonly PropertyDefinition FileAsMapping = new("FileAsMapping");
        public static readonly PropertyDefinition GivenName = new("GivenName");
        public static readonly PropertyDefinition HomeAddressCity = new("HomeAddressCity");
        public static readonly PropertyDefinition HomeAddressCountryOrRegion = new("HomeAddressCountryOrRegion");
        public static readonly PropertyDefinition HomeAddressPostalCode = new("HomeAddressPostalCode");
        public static readonly PropertyDefinition HomeAddressState = new("HomeAddressState");
        public static readonly PropertyDefinition HomeAddressStreet = new("HomeAddressStreet");
        public static readonly PropertyDefinition HomeFax = new("HomeFax");
        public static readonly PropertyDefinition HomePhone = new("HomePhone");
        public static readonly PropertyDefinition HomePhone2 = new("HomePhone2");
        public static readonly PropertyDefinition ImAddress1 = new("ImAddress1");
        public static readonly PropertyDefinition ImAddress2 = new("ImAddress2");
        public static readonly PropertyDefinition ImAddress3 = new("ImAddress3");
        public static readonly PropertyDefinition Initials = new("Initials");
        public static readonly PropertyDefinition Isdn = new("Isdn");
        public static readonly PropertyDefinition JobTitle = new("JobTitle");
        public static readonly PropertyDefinition Manager = new("Manager");
        public static readonly PropertyDefinition MiddleName = new("MiddleName");
        public static readonly PropertyDefinition Mileage = new("Mileage");
        public static readonly PropertyDefinition MobilePhone = new("MobilePhone");
        public static readonly PropertyDefinition NickName = new("NickName");
        public static readonly PropertyDefinition OfficeLocation = new("OfficeLocation");
        public static readonly PropertyDefinition OtherAddressCity = new("OtherAddressCity");
        public static readonly PropertyDefinition OtherAddressCountryOrRegion = new("OtherAddressCountryOrRegion");
        public static readonly PropertyDefinition OtherAddressPostalCode = new("OtherAddressPostalCode");
        public static readonly PropertyDefinition OtherAddressState = new("OtherAddressState");
        public static readonly PropertyDefinition OtherAddressStreet = new("OtherAddressStreet");
        public static readonly PropertyDefinition OtherFax = new("OtherFax");
        public static readonly PropertyDefinition OtherTelephone = new("OtherTelephone");
        public static readonly PropertyDefinition Pager = new("Pager");
        public static readonly PropertyDefinition PrimaryPhone = new("PrimaryPhone");
        public static readonly PropertyDefinition Profession = new("Profession");
        public static readonly PropertyDefinition RadioPhone = new("RadioPhone");
        public static readonly PropertyDefinition SpouseName = new("SpouseName");
        public static readonly PropertyDefinition Surname = new("Surname");
        public static readonly PropertyDefinition Telex = new("Telex");
        public static readonly PropertyDefinition TtyTddPhone = new("TtyTddPhone");
        public static readonly PropertyDefinition WeddingAnniversary = new("WeddingAnniversary");
    }

    public static class EmailMessageSchema
    {
        public static readonly PropertyDefinition BccRecipients = new("BccRecipients");
        public static readonly PropertyDefinition CcRecipients = new("CcRecipients");
        public static readonly PropertyDefinition ConversationIndex = new("ConversationIndex");
        public static readonly PropertyDefinition From = new("From");
        public static readonly PropertyDefinition InternetMessageId = new("InternetMessageId");
        public static readonly PropertyDefinition IsRead = new("IsRead");
        public static readonly PropertyDefinition ReceivedBy = new("ReceivedBy");
        public static readonly PropertyDefinition References = new("References");
        public static readonly PropertyDefinition ReplyTo = new("ReplyTo");
        public static readonly PropertyDefinition Sender = new("Sender");
        public static readonly PropertyDefinition ToRecipients = new("ToRecipients");
    }

    public static class FolderSchema
    {
        public static readonly PropertyDefinition DisplayName = new("DisplayName");
        public static readonly PropertyDefinition FolderClass = new("FolderClass");
        public static readonly PropertyDefinition ParentFolderId = new("ParentFolderId");
        public static readonly PropertyDefinition RemotePathPropertyDefinition = new("RemotePathPropertyDefinition");
        public static readonly PropertyDefinition WellKnownFolderName = new("WellKnownFolderName");
    }

    public static class ItemSchema
    {
        public static readonly PropertyDefinition Attachments = new("Attachments");
        public static readonly PropertyDefinition Body = new("Body");
        public static readonly PropertyDefinition Categories = new("Categories");
        public static readonly PropertyDefinition ConversationId = new("ConversationId");
        public static readonly PropertyDefinition DateTimeCreated = new("DateTimeCreated");
        public static readonly PropertyDefinition DateTimeReceived = new("DateTimeReceived");
        public static readonly PropertyDefinition DateTimeSent = new("DateTimeSent");
        public static readonly PropertyDefinition Flag = new("Flag");
        public static readonly PropertyDefinition Importance = new("Importance");
        public static readonly PropertyDefinition InReplyTo = new("InReplyTo");
        public static readonly PropertyDefinition IsDraft = new("IsDraft");
        public static readonly PropertyDefinition IsReminderSet = new("IsReminderSet");
        public static readonly PropertyDefinition ItemClass = new("ItemClass");
        public static readonly PropertyDefinition LastModifiedTime = new("LastModifiedTime");
        public static readonly PropertyDefinition MimeContent = new("MimeContent");
        public static readonly PropertyDefinition ReminderMinutesBeforeStart = new("ReminderMinutesBeforeStart");
        public static readonly PropertyDefinition Sensitivity = new("Sensitivity");
        public static readonly PropertyDefinition Size = new("Size");
        public static readonly PropertyDefinition Subject = new("Subject");
        public static readonly PropertyDefinition TextBody = new("TextBody");
    }

    public enum MapiPropertyType
    {
        Binary,
        Boolean,
        Integer,
        Long,
        Short,
        String,
        SystemTime,
    }

    public enum DefaultExtendedPropertySet
    {
        Appointment,
        PublicStrings,
        Meeting,
    }

    public enum BasePropertySet
    {
        FirstClassProperties,
        IdOnly,
    }

    public enum WellKnownFolderName
    {
        ArchiveInbox,
        Calendar,
        DeletedItems,
        Drafts,
        Inbox,
        JunkEmail,
        MsgFolderRoot,
        Outbox,
        Root,
        SentItems,
    }

    public enum LegacyFreeBusyStatus
    {
        Busy,
        Free,
        NoData,
        OOF,
        Tentative,
        WorkingElsewhere,
    }

    public enum MeetingResponseType
    {
        Accept,
        Decline,
        NoResponseReceived,
        Tentative,
        Unknown,
    }

    public enum Importance
    {
        Low,
        Normal,
        High,
    }

    public enum EventType
    {
        Deleted,
        Modified,
        Moved,
        NewMail,
    }

    public enum DayOfTheWeek
    {
        Sunday,
        Monday,
        Tuesday,
        Wednesday,
        Thursday,
        Friday,
        Saturday,
        Day,
        Weekday,
        WeekendDay,
    }

    public enum DayOfTheWeekIndex
    {
        First,
        Second,
        Third,
        Fourth,
        Last,
    }

    public enum SendInvitationsOrCancellationsMode
    {
        SendToNone,
        SendOnlyToChanged,
        SendToChangedAndSaveCopy,
    }

    public enum SendInvitationsMode
    {
        SendToAllAndSaveCopy,
        SendToNone,
    }

    public enum ConflictResolutionMode
    {
        AlwaysOverwrite,
    }

    public enum BodyType
    {
        HTML,
        Text,
    }

    public enum DeleteMode
    {
        HardDelete,
    }

    public enum OffsetBasePoint
    {
        Beginning,
    }

    public enum ChangeType
    {
        Create,
        Delete,
        ReadFlagChange,
        Update,
    }

    public enum AffectedTaskOccurrence
    {
        AllOccurrences,
    }

    public enum AvailabilityData
    {
        FreeBusy,
    }

    public enum ExchangeVersion
    {
        Exchange2013,
    }

    public enum ItemFlagStatus
    {
        Flagged,
        NotFlagged,
    }

    public enum FolderTraversal
    {
        Deep,
        Shallow,
    }

    public enum ItemTraversal
    {
        Associated,
    }

    public enum ResolveNameSearchLocation
    {
        DirectoryOnly,
    }

    public enum MessageDisposition
    {
        SaveOnly,
    }

    public enum PhoneNumberKey
    {
        AssistantPhone,
        BusinessFax,
        BusinessMobile,
        BusinessPhone,
        BusinessPhone2,
        Callback,
        CarPhone,
        CompanyMainPhone,
        HomeFax,
        HomePhone,
        HomePhone2,
        IPPhone,
        Isdn,
        Mms,
        MobilePhone,
        Msn,
        OtherFax,
        OtherTelephone,
        Pager,
        PrimaryPhone,
        RadioPhone,
        Telex,
        TtyTddPhone,
    }

    public enum PhysicalAddressKey
    {
        Business,
        Home,
        Other,
    }

    public enum EmailAddressKey
    {
        EmailAddress1,
        EmailAddress2,
        EmailAddress3,
    }

    public enum ImAddressKey
    {
        ImAddress1,
        ImAddress2,
        ImAddress3,
    }

    public enum ServiceResult
    {
        Error,
        Success,
    }

}
