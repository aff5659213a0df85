// Stand-in for the Exchange Web Services client: the property schemas and enumerations that the suite's Exchange code names.
// Each definition carries only its name; no server is reached.
namespace Microsoft.Exchange.WebServices.Data
{
    public static class AppointmentSchema
    {
        public static readonly PropertyDefinition AppointmentSequenceNumber = new("Appointment:AppointmentSequenceNumber");
        public static readonly PropertyDefinition AppointmentState = new("Appointment:AppointmentState");
        public static readonly PropertyDefinition AppointmentType = new("Appointment:AppointmentType");
        public static readonly PropertyDefinition DeletedOccurrences = new("Appointment:DeletedOccurrences");
        public static readonly PropertyDefinition End = new("Appointment:End");
        public static readonly PropertyDefinition EndTimeZone = new("Appointment:EndTimeZone");
        public static readonly PropertyDefinition ICalDateTimeStamp = new("Appointment:ICalDateTimeStamp");
        public static readonly PropertyDefinition ICalRecurrenceId = new("Appointment:ICalRecurrenceId");
        public static readonly PropertyDefinition ICalUid = new("Appointment:ICalUid");
        public static readonly PropertyDefinition IsAllDayEvent = new("Appointment:IsAllDayEvent");
        public static readonly PropertyDefinition IsOnlineMeeting = new("Appointment:IsOnlineMeeting");
        public static readonly PropertyDefinition IsRecurring = new("Appointment:IsRecurring");
        public static readonly PropertyDefinition JoinOnlineMeetingUrl = new("Appointment:JoinOnlineMeetingUrl");
        public static readonly PropertyDefinition LegacyFreeBusyStatus = new("Appointment:LegacyFreeBusyStatus");
        public static readonly PropertyDefinition Location = new("Appointment:Location");
        public static readonly PropertyDefinition ModifiedOccurrences = new("Appointment:ModifiedOccurrences");
        public static readonly PropertyDefinition MyResponseType = new("Appointment:MyResponseType");
        public static readonly PropertyDefinition OnlineMeetingSettings = new("Appointment:OnlineMeetingSettings");
        public static readonly PropertyDefinition OptionalAttendees = new("Appointment:OptionalAttendees");
        public static readonly PropertyDefinition Organizer = new("Appointment:Organizer");
        public static readonly PropertyDefinition OriginalStart = new("Appointment:OriginalStart");
        public static readonly PropertyDefinition Recurrence = new("Appointment:Recurrence");
        public static readonly PropertyDefinition RequiredAttendees = new("Appointment:RequiredAttendees");
        public static readonly PropertyDefinition Resources = new("Appointment:Resources");
        public static readonly PropertyDefinition Start = new("Appointment:Start");
        public static readonly PropertyDefinition StartTimeZone = new("Appointment:StartTimeZone");
        public static readonly PropertyDefinition TimeZone = new("Appointment:TimeZone");
    }

    public static class ContactSchema
    {
        public static readonly PropertyDefinition AssistantName = new("Contact:AssistantName");
        public static readonly PropertyDefinition AssistantPhone = new("Contact:AssistantPhone");
        public static readonly PropertyDefinition Birthday = new("Contact:Birthday");
        public static readonly PropertyDefinition BusinessAddressCity = new("Contact:BusinessAddressCity");
        public static readonly PropertyDefinition BusinessAddressCountryOrRegion = new("Contact:BusinessAddressCountryOrRegion");
        public static readonly PropertyDefinition BusinessAddressPostalCode = new("Contact:BusinessAddressPostalCode");
        public static readonly PropertyDefinition BusinessAddressState = new("Contact:BusinessAddressState");
        public static readonly PropertyDefinition BusinessAddressStreet = new("Contact:BusinessAddressStreet");
        public static readonly PropertyDefinition BusinessFax = new("Contact:BusinessFax");
        public static readonly PropertyDefinition BusinessHomePage = new("Contact:BusinessHomePage");
        public static readonly PropertyDefinition BusinessPhone = new("Contact:BusinessPhone");
        public static readonly PropertyDefinition BusinessPhone2 = new("Contact:BusinessPhone2");
        public static readonly PropertyDefinition Callback = new("Contact:Callback");
        public static readonly PropertyDefinition CarPhone = new("Contact:CarPhone");
        public static readonly PropertyDefinition Children = new("Contact:Children");
        public static readonly PropertyDefinition Companies = new("Contact:Companies");
        public static readonly PropertyDefinition CompanyMainPhone = new("Contact:CompanyMainPhone");
        public static readonly PropertyDefinition CompanyName = new("Contact:CompanyName");
        public static readonly PropertyDefinition CompleteName = new("Contact:CompleteName");
        public static readonly PropertyDefinition Department = new("Contact:Department");
        public static readonly PropertyDefinition DisplayName = new("Contact:DisplayName");
        public static readonly PropertyDefinition EmailAddress1 = new("Contact:EmailAddress1");
        public static readonly PropertyDefinition EmailAddress2 = new("Contact:EmailAddress2");
        public static readonly PropertyDefinition EmailAddress3 = new("Contact:EmailAddress3");
        public static readonly PropertyDefinition FileAs = new("Contact:FileAs");
        public static readonly PropertyDefinition FileAsMapping = new("Contact:FileAsMapping");
        public static readonly PropertyDefinition GivenName = new("Contact:GivenName");
        public static readonly PropertyDefinition HomeAddressCity = new("Contact:HomeAddressCity");
        public static readonly PropertyDefinition HomeAddressCountryOrRegion = new("Contact:HomeAddressCountryOrRegion");
        public static readonly PropertyDefinition HomeAddressPostalCode = new("Contact:HomeAddressPostalCode");
        public static readonly PropertyDefinition HomeAddressState = new("Contact:HomeAddressState");
        public static readonly PropertyDefinition HomeAddressStreet = new("Contact:HomeAddressStreet");
        public static readonly PropertyDefinition HomeFax = new("Contact:HomeFax");
        public static readonly PropertyDefinition HomePhone = new("Contact:HomePhone");
        public static readonly PropertyDefinition HomePhone2 = new("Contact:HomePhone2");
        public static readonly PropertyDefinition ImAddress1 = new("Contact:ImAddress1");
        public static readonly PropertyDefinition ImAddress2 = new("Contact:ImAddress2");
        public static readonly PropertyDefinition ImAddress3 = new("Contact:ImAddress3");
        public static readonly PropertyDefinition Initials = new("Contact:Initials");
        public static readonly PropertyDefinition Isdn = new("Contact:Isdn");
        public static readonly PropertyDefinition JobTitle = new("Contact:JobTitle");
        public static readonly PropertyDefinition Manager = new("Contact:Manager");
        public static readonly PropertyDefinition MiddleName = new("Contact:MiddleName");
        public static readonly PropertyDefinition Mileage = new("Contact:Mileage");
        public static readonly PropertyDefinition MobilePhone = new("Contact:MobilePhone");
        public static readonly PropertyDefinition NickName = new("Contact:NickName");
        public static readonly PropertyDefinition OfficeLocation = new("Contact:OfficeLocation");
        public static readonly PropertyDefinition OtherAddressCity = new("Contact:OtherAddressCity");
        public static readonly PropertyDefinition OtherAddressCountryOrRegion = new("Contact:OtherAddressCountryOrRegion");
        public static readonly PropertyDefinition OtherAddressPostalCode = new("Contact:OtherAddressPostalCode");
        public static readonly PropertyDefinition OtherAddressState = new("Contact:OtherAddressState");
        public static readonly PropertyDefinition OtherAddressStreet = new("Contact:OtherAddressStreet");
        public static readonly PropertyDefinition OtherFax = new("Contact:OtherFax");
        public static readonly PropertyDefinition OtherTelephone = new("Contact:OtherTelephone");
        public static readonly PropertyDefinition Pager = new("Contact:Pager");
        public static readonly PropertyDefinition PrimaryPhone = new("Contact:PrimaryPhone");
        public static readonly PropertyDefinition Profession = new("Contact:Profession");
        public static readonly PropertyDefinition RadioPhone = new("Contact:RadioPhone");
        public static readonly PropertyDefinition SpouseName = new("Contact:SpouseName");
        public static readonly PropertyDefinition Surname = new("Contact:Surname");
        public static readonly PropertyDefinition Telex = new("Contact:Telex");
        public static readonly PropertyDefinition TtyTddPhone = new("Contact:TtyTddPhone");
        public static readonly PropertyDefinition WeddingAnniversary = new("Contact:WeddingAnniversary");
    }

    public static class EmailMessageSchema
    {
        public static readonly PropertyDefinition BccRecipients = new("EmailMessage:BccRecipients");
        public static readonly PropertyDefinition CcRecipients = new("EmailMessage:CcRecipients");
        public static readonly PropertyDefinition ConversationIndex = new("EmailMessage:ConversationIndex");
        public static readonly PropertyDefinition From = new("EmailMessage:From");
        public static readonly PropertyDefinition InternetMessageId = new("EmailMessage:InternetMessageId");
        public static readonly PropertyDefinition IsRead = new("EmailMessage:IsRead");
        public static readonly PropertyDefinition ReceivedBy = new("EmailMessage:ReceivedBy");
        public static readonly PropertyDefinition References = new("EmailMessage:References");
        public static readonly PropertyDefinition ReplyTo = new("EmailMessage:ReplyTo");
        public static readonly PropertyDefinition Sender = new("EmailMessage:Sender");
        public static readonly PropertyDefinition ToRecipients = new("EmailMessage:ToRecipients");
    }

    public static class FolderSchema
    {
        public static readonly PropertyDefinition DisplayName = new("Folder:DisplayName");
        public static readonly PropertyDefinition FolderClass = new("Folder:FolderClass");
        public static readonly PropertyDefinition ParentFolderId = new("Folder:ParentFolderId");
        public static readonly PropertyDefinition RemotePathPropertyDefinition = new("Folder:RemotePathPropertyDefinition");
        public static readonly PropertyDefinition WellKnownFolderName = new("Folder:WellKnownFolderName");
    }

    public static class ItemSchema
    {
        public static readonly PropertyDefinition Attachments = new("Item:Attachments");
        public static readonly PropertyDefinition Body = new("Item:Body");
        public static readonly PropertyDefinition Categories = new("Item:Categories");
        public static readonly PropertyDefinition ConversationId = new("Item:ConversationId");
        public static readonly PropertyDefinition DateTimeCreated = new("Item:DateTimeCreated");
        public static readonly PropertyDefinition DateTimeReceived = new("Item:DateTimeReceived");
        public static readonly PropertyDefinition DateTimeSent = new("Item:DateTimeSent");
        public static readonly PropertyDefinition Flag = new("Item:Flag");
        public static readonly PropertyDefinition Importance = new("Item:Importance");
        public static readonly PropertyDefinition InReplyTo = new("Item:InReplyTo");
        public static readonly PropertyDefinition IsDraft = new("Item:IsDraft");
        public static readonly PropertyDefinition IsReminderSet = new("Item:IsReminderSet");
        public static readonly PropertyDefinition ItemClass = new("Item:ItemClass");
        public static readonly PropertyDefinition LastModifiedTime = new("Item:LastModifiedTime");
        public static readonly PropertyDefinition MimeContent = new("Item:MimeContent");
        public static readonly PropertyDefinition ReminderMinutesBeforeStart = new("Item:ReminderMinutesBeforeStart");
        public static readonly PropertyDefinition Sensitivity = new("Item:Sensitivity");
        public static readonly PropertyDefinition Size = new("Item:Size");
        public static readonly PropertyDefinition Subject = new("Item:Subject");
        public static readonly PropertyDefinition TextBody = new("Item:TextBody");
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
        High,
        Low,
        Normal,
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
