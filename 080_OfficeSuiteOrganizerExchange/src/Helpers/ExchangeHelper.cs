/*
 * Collects the Exchange Web Services property definitions and property sets that the rest of the
 * organizer hands to the managed API when it binds, finds or loads folders and items. Extended
 * properties appear in three forms. One is a bare MAPI tag with a type. Another is a numeric id
 * inside a property set. The third is a string name inside a property set. The PropertySet fields
 * bundle schema properties and some of these definitions into the exact list a request loads, and
 * the class holds no other state.
 */
using Microsoft.Exchange.WebServices.Data;

namespace OfficeSuite.Organizer.Exchange.Helpers;

/// <summary>
/// Static field initializers run once, top to bottom, on first use of the class, so a PropertySet
/// can only rely on definitions declared above it; moving a definition below a set that lists it
/// would give that set a null entry when it is built.
/// </summary>
internal static class ExchangeHelper
{
    /// <summary>
    /// The C# escape makes this a one-character string, a single backslash, not two.
    /// </summary>
    public const string FolderSeparator = "\\";

    /// <summary>
    /// Tag-only definitions address a MAPI property by its numeric tag and type. The type is part
    /// of the match, so a value stored under the same tag with another type is not returned. Binary
    /// values load as byte arrays.
    /// </summary>
    public static ExtendedPropertyDefinition PR_EXTENDED_FOLDER_FLAGS =
        new(0x36DA, MapiPropertyType.Binary);
    
    /// <summary>
    /// Boolean-typed, so it loads as a bool; the contacts folder set requests it next to the
    /// extended folder flags.
    /// </summary>
    public static ExtendedPropertyDefinition PR_ATTR_HIDDEN =
        new(0x10F4, MapiPropertyType.Boolean);
    
    /// <summary>
    /// These three use the same tag-only form: the Binary one loads as byte[], the String one as
    /// string and the Integer one as a 32-bit int.
    /// </summary>
    public static ExtendedPropertyDefinition PidTagWlinkAddressBookEID =
        new(0x6854, MapiPropertyType.Binary);

    public static ExtendedPropertyDefinition PidTagWlinkGroupName =
        new(0x6851, MapiPropertyType.String);
    
    public static ExtendedPropertyDefinition PidTagWlinkType =
        new(0x6849, MapiPropertyType.Integer);
    
    /// <summary>
    /// This tag and PidLidGlobalObjectId below are numeric ids passed with the Meeting property set,
    /// so the API addresses them as named properties. Named ids like these resolve against their
    /// property set, so they are only correct if the definition carries the set they belong to.
    /// </summary>
    public static ExtendedPropertyDefinition PidLidCleanGlobalObjectId =
        new(DefaultExtendedPropertySet.Meeting, 0x23, MapiPropertyType.Binary);
    
    public static ExtendedPropertyDefinition PidLidGlobalObjectId =
        new(DefaultExtendedPropertySet.Meeting, 0x03, MapiPropertyType.Binary);
    
    /// <summary>
    /// String-named properties in PublicStrings are keyed by the exact name text, so it must match
    /// the name the writer used character for character; these four are the extra properties
    /// CalendarAppointmentPropertySet loads.
    /// </summary>
    public static ExtendedPropertyDefinition OnlineMeetingProperty =
        new(DefaultExtendedPropertySet.PublicStrings, "X-ONLINE-MEETING", MapiPropertyType.String);

    public static ExtendedPropertyDefinition OnlineMeetingPropertiesProperty = 
        new(DefaultExtendedPropertySet.PublicStrings, "X-ONLINE-MEETING-PROPERTIES", MapiPropertyType.String);

    public static ExtendedPropertyDefinition OnlineMeetingUpdateProperty = 
        new(DefaultExtendedPropertySet.PublicStrings, "X-ONLINE-MEETING-UPDATE", MapiPropertyType.String);

    public static ExtendedPropertyDefinition OnlineMeetingConfLinkProperty = 
        new(DefaultExtendedPropertySet.PublicStrings, "X-ONLINE-MEETING-CONFLINK", MapiPropertyType.String);

    /// <summary>
    /// Folder class strings in the form FolderSchema.FolderClass returns them, which every folder
    /// set below loads.
    /// </summary>
    public static string MailFolderClassName = "IPF.Note";
    public static string MailImapFolderClassName = "IPF.Imap";
    public static string CalendarFolderClassName = "IPF.Appointment";
    public static string ContactsFolderClassName = "IPF.Contact";
    public static string TasksFolderClassName = "IPF.Task";
    public static string StickyNoteFolderClassName = "IPF.StickyNote";

    /// <summary>
    /// Item class strings matched against ItemSchema.ItemClass, which the item property sets load.
    /// </summary>
    public static readonly string MailMessageItemClass = "IPM.Note";
    /// <summary>
    /// Begins with MailMessageItemClass, so a StartsWith test against "IPM.Note" also matches this
    /// class; only an exact comparison tells the two apart.
    /// </summary>
    public static readonly string MailMessageNotSupportedICalItemClass = "IPM.Note.NotSupportedICal";
    public static readonly string ContactItemClass = "IPM.Contact";

    /// <summary>
    /// FirstClassProperties keeps the folder's default first-class fields and adds the listed ones;
    /// unlike the calendar and contacts sets, this one requests no extended property.
    /// </summary>
    public static PropertySet MailFolderPropertySet = new(
        BasePropertySet.FirstClassProperties,
        FolderSchema.ParentFolderId,
        FolderSchema.DisplayName,
        FolderSchema.FolderClass,
        FolderSchema.WellKnownFolderName,
        FolderSchema.RemotePathPropertyDefinition);

    /// <summary>
    /// The mail folder list plus PR_EXTENDED_FOLDER_FLAGS, which arrives as raw bytes.
    /// </summary>
    public static PropertySet CalendarFolderPropertySet = new
    (
        BasePropertySet.FirstClassProperties,
        FolderSchema.ParentFolderId,
        FolderSchema.DisplayName,
        FolderSchema.FolderClass,
        FolderSchema.WellKnownFolderName,
        FolderSchema.RemotePathPropertyDefinition,
        PR_EXTENDED_FOLDER_FLAGS
    );
    
    /// <summary>
    /// The calendar folder list plus PR_ATTR_HIDDEN.
    /// </summary>
    public static PropertySet ContactsFolderPropertySet = new
    (
        BasePropertySet.FirstClassProperties,
        FolderSchema.ParentFolderId,
        FolderSchema.DisplayName,
        FolderSchema.FolderClass,
        FolderSchema.WellKnownFolderName,
        FolderSchema.RemotePathPropertyDefinition,
        PR_EXTENDED_FOLDER_FLAGS,
        PR_ATTR_HIDDEN
    );

    /// <summary>
    /// PR_GENDER is Short, so it loads as a boxed 16-bit short; unboxing it straight to int throws
    /// InvalidCastException, so read it as short first.
    /// </summary>
    public static ExtendedPropertyDefinition PR_GENDER =
        new(0x3A4D, MapiPropertyType.Short);
    
    public static ExtendedPropertyDefinition PR_PERSONAL_HOME_PAGE =
        new(0x3A50, MapiPropertyType.String);
    
    public static ExtendedPropertyDefinition PR_DISPLAY_NAME_PREFIX =
        new(0x3A45, MapiPropertyType.String);
    
    public static ExtendedPropertyDefinition PR_GENERATION =
        new(0x3A05, MapiPropertyType.String);

    /// <summary>
    /// IdOnly loads nothing beyond the item id unless it is listed, and reading an unlisted
    /// property after a load with this set throws ServiceObjectPropertyException. Body and
    /// Attachments cannot be used in FindItems requests, so this set belongs to bind or load calls.
    /// </summary>
    public static PropertySet CalendarAppointmentPropertySet = new(
        BasePropertySet.IdOnly,
        ItemSchema.ItemClass,
        ItemSchema.Attachments,
        AppointmentSchema.IsAllDayEvent,
        ItemSchema.DateTimeCreated,
        AppointmentSchema.Start,
        AppointmentSchema.End,
        ItemSchema.LastModifiedTime,
        ItemSchema.Body,
        ItemSchema.Subject,
        AppointmentSchema.Location,
        ItemSchema.Categories,
        ItemSchema.Sensitivity,
        AppointmentSchema.ICalUid,
        AppointmentSchema.ICalRecurrenceId,
        AppointmentSchema.ICalDateTimeStamp,
        AppointmentSchema.IsRecurring,
        AppointmentSchema.Recurrence,
        AppointmentSchema.ModifiedOccurrences,
        AppointmentSchema.DeletedOccurrences,
        AppointmentSchema.Organizer,
        AppointmentSchema.OptionalAttendees,
        AppointmentSchema.RequiredAttendees,
        AppointmentSchema.Resources,
        AppointmentSchema.MyResponseType,
        AppointmentSchema.AppointmentSequenceNumber,
        AppointmentSchema.AppointmentState,
        AppointmentSchema.AppointmentType,
        AppointmentSchema.LegacyFreeBusyStatus,
        ItemSchema.Importance,
        ItemSchema.IsReminderSet,
        ItemSchema.ReminderMinutesBeforeStart,
        AppointmentSchema.StartTimeZone,
        AppointmentSchema.EndTimeZone,
        AppointmentSchema.JoinOnlineMeetingUrl,
        AppointmentSchema.IsOnlineMeeting,
        AppointmentSchema.OnlineMeetingSettings,
        AppointmentSchema.TimeZone,
        AppointmentSchema.OriginalStart,
        OnlineMeetingProperty,
        OnlineMeetingPropertiesProperty,
        OnlineMeetingUpdateProperty,
        OnlineMeetingConfLinkProperty
    );

    /// <summary>
    /// Requests TextBody, the plain-text body, and MimeContent, the whole item as MIME, next to the
    /// individual fields. As with the calendar set, Attachments and MimeContent limit it to bind or
    /// load calls rather than FindItems.
    /// </summary>
    public static PropertySet ContactPropertySet = new
    (
        BasePropertySet.IdOnly,
        ItemSchema.ItemClass,
        ContactSchema.AssistantName,
        ContactSchema.Birthday,
        ContactSchema.BusinessHomePage,
        ContactSchema.Companies,
        ContactSchema.CompanyName,
        ContactSchema.CompleteName,
        ContactSchema.Department,
        ContactSchema.DisplayName,
        ContactSchema.EmailAddress1,
        ContactSchema.EmailAddress2,
        ContactSchema.EmailAddress3,
        ContactSchema.FileAs,
        ContactSchema.FileAsMapping,
        ContactSchema.GivenName,
        ContactSchema.Children, 
        ContactSchema.ImAddress1,
        ContactSchema.ImAddress2,
        ContactSchema.ImAddress3,
        ContactSchema.Initials,
        ContactSchema.JobTitle,
        ContactSchema.Manager, 
        ContactSchema.MiddleName,
        ContactSchema.Mileage,
        ContactSchema.NickName,
        ContactSchema.OfficeLocation,
        ContactSchema.AssistantPhone,
        ContactSchema.BusinessFax,
        ContactSchema.BusinessPhone,
        ContactSchema.BusinessPhone2,
        ContactSchema.Callback,
        ContactSchema.CarPhone,
        ContactSchema.CompanyMainPhone,
        ContactSchema.HomeFax,
        ContactSchema.HomePhone,
        ContactSchema.HomePhone2, 
        ContactSchema.Isdn,
        ContactSchema.MobilePhone,
        ContactSchema.OtherFax,
        ContactSchema.OtherTelephone,
        ContactSchema.Pager,
        ContactSchema.PrimaryPhone,
        ContactSchema.RadioPhone,
        ContactSchema.Telex,
        ContactSchema.TtyTddPhone,
        ContactSchema.HomeAddressStreet,
        ContactSchema.HomeAddressCity,
        ContactSchema.HomeAddressState,
        ContactSchema.HomeAddressCountryOrRegion,
        ContactSchema.HomeAddressPostalCode,
        ContactSchema.BusinessAddressStreet,
        ContactSchema.BusinessAddressCity,
        ContactSchema.BusinessAddressState,
        ContactSchema.BusinessAddressCountryOrRegion,
        ContactSchema.BusinessAddressPostalCode,
        ContactSchema.OtherAddressStreet,
        ContactSchema.OtherAddressCity,
        ContactSchema.OtherAddressState,
        ContactSchema.OtherAddressCountryOrRegion,
        ContactSchema.OtherAddressPostalCode,
        ContactSchema.Profession,
        ContactSchema.SpouseName,
        ContactSchema.Surname,
        ContactSchema.WeddingAnniversary,
        ItemSchema.TextBody,
        ItemSchema.Sensitivity,
        ItemSchema.Attachments,
        ItemSchema.Categories,

        PR_GENDER,
        PR_PERSONAL_HOME_PAGE,
        
        ItemSchema.MimeContent
    );

    /// <summary>
    /// String-named in the Appointment property set rather than PublicStrings; the set is part of
    /// the key, so these are separate from PublicStrings properties with the same name.
    /// </summary>
    public static readonly ExtendedPropertyDefinition X_MICROSOFT_FREEBUSY_STATUS =
        new(DefaultExtendedPropertySet.Appointment, "X-MICROSOFT-CDO-BUSYSTATUS",  MapiPropertyType.String);

    public static readonly ExtendedPropertyDefinition X_MICROSOFT_FREEBUSY_INTENDED_STATUS =
        new(DefaultExtendedPropertySet.Appointment, "X-MICROSOFT-CDO-INTENDEDSTATUS",  MapiPropertyType.String);

    public static readonly ExtendedPropertyDefinition X_ALT_DESC_KEY =
        new(DefaultExtendedPropertySet.Appointment, "X-ALT-DESC",  MapiPropertyType.String);

    /// <summary>
    /// The whole text, including ";FMTTYPE=text/html", is the property name. This and
    /// X_ALT_DESC_KEY are therefore two separate properties, and a value written under one is not
    /// read back through the other.
    /// </summary>
    public static readonly ExtendedPropertyDefinition X_ALT_DESC = 
        new(DefaultExtendedPropertySet.Appointment, "X-ALT-DESC;FMTTYPE=text/html", MapiPropertyType.String);
    
    public static readonly ExtendedPropertyDefinition X_MICROSOFT_CDO_IMPORTANCE_KEY =
        new(DefaultExtendedPropertySet.Appointment, "X-MICROSOFT-CDO-IMPORTANCE", MapiPropertyType.String);

    public static readonly ExtendedPropertyDefinition X_ALT_COMMENT_KEY =
        new(DefaultExtendedPropertySet.Appointment, "X-ALT-COMMENT", MapiPropertyType.String);
    
    /// <summary>
    /// Same split as X_ALT_DESC: the FMTTYPE suffix makes this a separate property from
    /// X_ALT_COMMENT_KEY.
    /// </summary>
    public static readonly ExtendedPropertyDefinition X_ALT_COMMENT = 
        new(DefaultExtendedPropertySet.Appointment, "X-ALT-COMMENT;FMTTYPE=text/html", MapiPropertyType.String);
    
    /// <summary>
    /// Has the same name as OnlineMeetingProperty but sits in the Appointment set, so the server
    /// stores them as different properties; of the two, only the PublicStrings one is in
    /// CalendarAppointmentPropertySet.
    /// </summary>
    public static readonly ExtendedPropertyDefinition X_ONLINE_MEETING =
        new(DefaultExtendedPropertySet.Appointment, "X-ONLINE-MEETING", MapiPropertyType.String);
    
    public static readonly ExtendedPropertyDefinition X_MAILCLIENT_ONLINE_MEETING =
        new(DefaultExtendedPropertySet.Appointment, "X-MAILCLIENT-ONLINE-MEETING", MapiPropertyType.String);

    public static readonly ExtendedPropertyDefinition X_MICROSOFT_SKYPETEAMSMEETINGURL =
        new(DefaultExtendedPropertySet.Appointment, "X-MICROSOFT-SKYPETEAMSMEETINGURL", MapiPropertyType.String);

    public static readonly ExtendedPropertyDefinition X_MICROSOFT_SKYPETEAMSPROPERTIES =
        new(DefaultExtendedPropertySet.Appointment, "X-MICROSOFT-SKYPETEAMSPROPERTIES", MapiPropertyType.String);
    
    public static readonly ExtendedPropertyDefinition X_ONLINE_MEETING_PROPERTIES =
        new(DefaultExtendedPropertySet.Appointment, "X-ONLINE-MEETING-PROPERTIES", MapiPropertyType.String);

    public static readonly ExtendedPropertyDefinition X_MICROSOFT_SCHEDULINGSERVICEUPDATEURL =
        new(DefaultExtendedPropertySet.Appointment, "X-MICROSOFT-SCHEDULINGSERVICEUPDATEURL", MapiPropertyType.String);

    public static readonly ExtendedPropertyDefinition X_ONLINE_MEETING_UPDATE =
        new(DefaultExtendedPropertySet.Appointment, "X-ONLINE-MEETING-UPDATE", MapiPropertyType.String);

    public static readonly ExtendedPropertyDefinition X_MICROSOFT_ONLINEMEETINGCONFLINK =
        new(DefaultExtendedPropertySet.Appointment, "X-MICROSOFT-ONLINEMEETINGCONFLINK", MapiPropertyType.String);

    public static readonly ExtendedPropertyDefinition X_ONLINE_MEETING_CONFLINK =
        new(DefaultExtendedPropertySet.Appointment, "X-ONLINE-MEETING-CONFLINK", MapiPropertyType.String);

    /// <summary>
    /// Integer-typed tags load as int; PR_LAST_VERB_EXECUTION_TIME below is SystemTime and loads as
    /// DateTime.
    /// </summary>
    public static ExtendedPropertyDefinition PR_MESSAGE_FLAGS =
        new(0xE07, MapiPropertyType.Integer);
    
    public static ExtendedPropertyDefinition PR_LAST_VERB_EXECUTED =
        new(0x1081, MapiPropertyType.Integer);
    
    public static ExtendedPropertyDefinition PR_LAST_VERB_EXECUTION_TIME =
        new(0x1082, MapiPropertyType.SystemTime);
    
    public static ExtendedPropertyDefinition PR_ICON_INDEX =
        new(0x1080, MapiPropertyType.Integer);
    
    /// <summary>
    /// Long is 64-bit, so read this one as long; the quota tag after it is Integer and loads as
    /// int.
    /// </summary>
    public static ExtendedPropertyDefinition PR_EXTENDED_MESSAGE_SIZE =
        new(0xE08, MapiPropertyType.Long);

    public static ExtendedPropertyDefinition PR_PROHIBIT_RECEIVE_QUOTA =
        new(0x666A, MapiPropertyType.Integer);

    /// <summary>
    /// IdOnly plus item class, draft, flag, read state and the last verb executed. A load with it
    /// returns each message's state without body, attachments or headers.
    /// </summary>
    public static PropertySet MessageFlagsPropertySet = new(
        BasePropertySet.IdOnly,
        ItemSchema.ItemClass,
        ItemSchema.IsDraft,
        ItemSchema.Flag,
        EmailMessageSchema.IsRead,
        PR_LAST_VERB_EXECUTED
    );

    /// <summary>
    /// Loads only the id, the folder class and the two size and quota tags; both tags are declared
    /// above, so they are already set when this initializer runs.
    /// </summary>
    public static PropertySet QuotaFolderPropertySet = new
    (
        BasePropertySet.IdOnly,
        FolderSchema.FolderClass,
        ExchangeHelper.PR_EXTENDED_MESSAGE_SIZE,
        ExchangeHelper.PR_PROHIBIT_RECEIVE_QUOTA
    );

    /// <summary>
    /// String-typed, so the headers load as one unparsed string.
    /// </summary>
    public static ExtendedPropertyDefinition PR_TRANSPORT_MESSAGE_HEADERS =
        new(0x7D, MapiPropertyType.String);

    /// <summary>
    /// Returns only the item id and its ConversationId.
    /// </summary>
    public static PropertySet MessageAppendPropertySet = new
    (
        BasePropertySet.IdOnly,
        ItemSchema.ConversationId
    );
    
    /// <summary>
    /// This and PR_MESSAGE_DELIVERY_TIME are SystemTime, so both load as DateTime values.
    /// </summary>
    public static ExtendedPropertyDefinition PR_CLIENT_SUBMIT_TIME =
        new(0x39, MapiPropertyType.SystemTime);

    public static ExtendedPropertyDefinition PR_MESSAGE_DELIVERY_TIME =
        new(0xE06, MapiPropertyType.SystemTime);
}
