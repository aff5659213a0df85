// Stand-in for the Exchange Web Services client: the object model that the suite's Exchange code calls. It keeps the values
// that the suite sets and reads; every call that would go to a server fails as an unreachable server does.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;

namespace Microsoft.Exchange.WebServices.Data
{
    public abstract class PropertyDefinitionBase
    {
    }

    public class PropertyDefinition : PropertyDefinitionBase
    {
        public PropertyDefinition(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class ExtendedPropertyDefinition : PropertyDefinitionBase
    {
        public ExtendedPropertyDefinition(int tag, MapiPropertyType mapiType)
        {
            Tag = tag;
        }

        public ExtendedPropertyDefinition(DefaultExtendedPropertySet propertySet, string name, MapiPropertyType mapiType)
        {
            PropertySet = propertySet;
            Name = name;
        }

        public ExtendedPropertyDefinition(DefaultExtendedPropertySet propertySet, int id, MapiPropertyType mapiType)
        {
            PropertySet = propertySet;
            Id = id;
        }

        public int? Tag { get; }
        public int? Id { get; }
        public DefaultExtendedPropertySet? PropertySet { get; }
        public string Name { get; }
    }

    public partial class PropertySet : List<PropertyDefinitionBase>
    {
        public static readonly PropertySet IdOnly = new(BasePropertySet.IdOnly);

        public PropertySet(BasePropertySet basePropertySet, params PropertyDefinitionBase[] additionalProperties) : base(additionalProperties)
        {
            BasePropertySet = basePropertySet;
        }

        public PropertySet(params PropertyDefinitionBase[] additionalProperties) : this(BasePropertySet.IdOnly, additionalProperties)
        {
        }

        public BasePropertySet BasePropertySet { get; set; }
    }

    public abstract class ServiceId
    {
        protected ServiceId(string uniqueId)
        {
            UniqueId = uniqueId;
        }

        public string UniqueId { get; }

        public string ChangeKey { get; set; }

        public override string ToString()
        {
            return UniqueId;
        }
    }

    public class FolderId : ServiceId
    {
        public FolderId(string uniqueId) : base(uniqueId)
        {
        }

        public FolderId(WellKnownFolderName folderName, string mailbox) : base(null)
        {
            FolderName = folderName;
            Mailbox = mailbox;
        }

        public WellKnownFolderName? FolderName { get; }
        public string Mailbox { get; }
    }

    public class ItemId : ServiceId
    {
        public ItemId(string uniqueId) : base(uniqueId)
        {
        }

        public static implicit operator ItemId(string uniqueId)
        {
            return new ItemId(uniqueId);
        }
    }

    /// <summary>The client of one mailbox. No Exchange server can be had here: every request fails as an unreachable server does.</summary>
    public partial class ExchangeService
    {
        internal static ServiceRequestException Unreachable()
        {
            return new ServiceRequestException("The request failed: no Exchange server can be reached.", null);
        }

        public FindItemsResults<Item> FindItems(FolderId parentFolderId, SearchFilter searchFilter, ItemView view, CancellationToken token)
        {
            throw Unreachable();
        }

        public FindFoldersResults FindFolders(WellKnownFolderName parentFolderName, SearchFilter searchFilter, FolderView view, CancellationToken token)
        {
            throw Unreachable();
        }

        public NameResolutionCollection ResolveName(string nameToResolve, ResolveNameSearchLocation searchScope, bool returnContactDetails, CancellationToken token)
        {
            throw Unreachable();
        }

        public void GetAttachments(Attachment[] attachments, BodyType? bodyType, IEnumerable<PropertyDefinitionBase> additionalProperties, CancellationToken token)
        {
            throw Unreachable();
        }
    }

    /// <summary>An item or folder: the values the suite set or loaded, by property.</summary>
    public abstract partial class ServiceObject
    {
        private readonly Dictionary<object, object> values = new();

        protected ServiceObject(ExchangeService service)
        {
            Service = service;
        }

        public ExchangeService Service { get; }

        protected T Get<T>([CallerMemberName] string name = null)
        {
            return values.TryGetValue(name, out object value) ? (T)value : default;
        }

        protected void Set(object value, [CallerMemberName] string name = null)
        {
            values[name] = value;
            IsDirty = true;
        }

        /// <summary>A schema property is kept under its name, as the typed property of the same name keeps it.</summary>
        private static object Key(PropertyDefinitionBase propertyDefinition)
        {
            return propertyDefinition is PropertyDefinition named ? named.Name : propertyDefinition;
        }

        public void SetExtendedProperty(ExtendedPropertyDefinition extendedPropertyDefinition, object value)
        {
            values[extendedPropertyDefinition] = value;
        }

        public bool RemoveExtendedProperty(ExtendedPropertyDefinition extendedPropertyDefinition)
        {
            return values.Remove(extendedPropertyDefinition);
        }

        public bool TryGetProperty<T>(PropertyDefinitionBase propertyDefinition, out T propertyValue)
        {
            if (values.TryGetValue(Key(propertyDefinition), out object value) && value is T typed)
            {
                propertyValue = typed;
                return true;
            }
            propertyValue = default;
            return false;
        }

        public void Load(PropertySet propertySet, CancellationToken token)
        {
            throw ExchangeService.Unreachable();
        }
    }

    public partial class Item : ServiceObject
    {
        public Item(ExchangeService service) : base(service)
        {
        }

        public ItemId Id { get => Get<ItemId>(); set => Set(value); }
        public Sensitivity Sensitivity { get => Get<Sensitivity>(); set => Set(value); }
        public StringList Categories { get => Get<StringList>(); set => Set(value); }
        public string ItemClass { get => Get<string>(); set => Set(value); }
        public MessageBody Body { get => Get<MessageBody>(); set => Set(value); }
        public MessageBody TextBody { get => Get<MessageBody>(); set => Set(value); }
        public MimeContent MimeContent { get => Get<MimeContent>(); set => Set(value); }
        public AttachmentCollection Attachments { get => Get<AttachmentCollection>() ?? SetNew(new AttachmentCollection()); }

        private TValue SetNew<TValue>(TValue value, [CallerMemberName] string name = null)
        {
            Set(value, name);
            return value;
        }

        public static Item Bind(ExchangeService service, ItemId id, PropertySet propertySet, CancellationToken token)
        {
            throw ExchangeService.Unreachable();
        }

        public void Save(FolderId parentFolderId, CancellationToken token)
        {
            throw ExchangeService.Unreachable();
        }

        public void Update(ConflictResolutionMode conflictResolutionMode, CancellationToken token)
        {
            throw ExchangeService.Unreachable();
        }

        public void Delete(DeleteMode deleteMode, CancellationToken token)
        {
            throw ExchangeService.Unreachable();
        }
    }

    public partial class EmailMessage : Item
    {
        public EmailMessage(ExchangeService service) : base(service)
        {
        }

        public static new EmailMessage Bind(ExchangeService service, ItemId id, PropertySet propertySet, CancellationToken token)
        {
            throw ExchangeService.Unreachable();
        }

        public ResponseMessage CreateForward()
        {
            return new ResponseMessage();
        }

        public void Send(CancellationToken token)
        {
            throw ExchangeService.Unreachable();
        }

        public void SendAndSaveCopy(WellKnownFolderName destinationFolderName, CancellationToken token)
        {
            throw ExchangeService.Unreachable();
        }
    }

    public class MeetingRequest : EmailMessage
    {
        public MeetingRequest(ExchangeService service) : base(service)
        {
        }

        public static MeetingRequest Bind(ExchangeService service, ItemId id, CancellationToken token)
        {
            throw ExchangeService.Unreachable();
        }
    }

    public partial class Appointment : Item
    {
        public Appointment(ExchangeService service) : base(service)
        {
        }

        public DateTime Start { get => Get<DateTime>(); set => Set(value); }
        public bool IsAllDayEvent { get => Get<bool>(); set => Set(value); }
        public TimeZoneInfo StartTimeZone { get => Get<TimeZoneInfo>(); set => Set(value); }
        public Recurrence Recurrence { get => Get<Recurrence>(); set => Set(value); }

        public static Appointment Bind(ExchangeService service, ItemId id, CancellationToken token)
        {
            throw ExchangeService.Unreachable();
        }

        public static new Appointment Bind(ExchangeService service, ItemId id, PropertySet propertySet, CancellationToken token)
        {
            throw ExchangeService.Unreachable();
        }

        public static Appointment BindToOccurrence(ExchangeService service, ItemId recurringMasterId, int occurrenceIndex, CancellationToken token)
        {
            throw ExchangeService.Unreachable();
        }

        public ResponseMessage CreateForward()
        {
            return new ResponseMessage();
        }
    }

    public class Contact : Item
    {
        public Contact(ExchangeService service) : base(service)
        {
        }

        public string DisplayName { get => Get<string>(); set => Set(value); }
        public string GivenName { get => Get<string>(); set => Set(value); }
        public string MiddleName { get => Get<string>(); set => Set(value); }
        public string Surname { get => Get<string>(); set => Set(value); }
        public string NickName { get => Get<string>(); set => Set(value); }
        public string CompanyName { get => Get<string>(); set => Set(value); }
        public string JobTitle { get => Get<string>(); set => Set(value); }
        public string Department { get => Get<string>(); set => Set(value); }
        public string FileAs { get => Get<string>(); set => Set(value); }
        public string BusinessHomePage { get => Get<string>(); set => Set(value); }
        public DateTime? Birthday { get => Get<DateTime?>(); set => Set(value); }
        public DateTime? WeddingAnniversary { get => Get<DateTime?>(); set => Set(value); }
        public CompleteName CompleteName { get => Get<CompleteName>(); set => Set(value); }
        public EmailAddressDictionary EmailAddresses { get; } = new();
        public PhoneNumberDictionary PhoneNumbers { get; } = new();
        public PhysicalAddressDictionary PhysicalAddresses { get; } = new();
        public ImAddressDictionary ImAddresses { get; } = new();
    }

    /// <summary>The parts of a contact's name that the server composes.</summary>
    public class CompleteName
    {
        public string Title { get; set; }
        public string Suffix { get; set; }
    }

    /// <summary>A contact's entries by key; setting an entry to null removes it.</summary>
    public abstract class ContactEntryDictionary<TKey, TValue> where TValue : class
    {
        private readonly Dictionary<TKey, TValue> entries = new();

        public TValue this[TKey key]
        {
            get => entries.TryGetValue(key, out TValue value) ? value : null;
            set
            {
                if (value == null)
                    entries.Remove(key);
                else
                    entries[key] = value;
            }
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            return entries.TryGetValue(key, out value);
        }
    }

    public class EmailAddressDictionary : ContactEntryDictionary<EmailAddressKey, EmailAddress>
    {
    }

    public class PhoneNumberDictionary : ContactEntryDictionary<PhoneNumberKey, string>
    {
    }

    public class ImAddressDictionary : ContactEntryDictionary<ImAddressKey, string>
    {
    }

    public class PhysicalAddressDictionary : ContactEntryDictionary<PhysicalAddressKey, PhysicalAddressEntry>
    {
    }

    public class PhysicalAddressEntry
    {
        public string Street { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string CountryOrRegion { get; set; }
        public string PostalCode { get; set; }
    }

    public class StringList : List<string>
    {
        public StringList()
        {
        }

        public StringList(IEnumerable<string> strings) : base(strings)
        {
        }
    }

    public partial class Folder : ServiceObject
    {
        public Folder(ExchangeService service) : base(service)
        {
        }

        public FolderId Id { get => Get<FolderId>(); set => Set(value); }
        public string DisplayName { get => Get<string>(); set => Set(value); }

        public void Update(CancellationToken token)
        {
            throw ExchangeService.Unreachable();
        }

        public static Folder Bind(ExchangeService service, FolderId id, PropertySet propertySet, CancellationToken token)
        {
            throw ExchangeService.Unreachable();
        }

        public void Delete(DeleteMode deleteMode, CancellationToken token)
        {
            throw ExchangeService.Unreachable();
        }
    }

    public class EmailAddress
    {
        public EmailAddress(string smtpAddress)
        {
            Address = smtpAddress;
        }

        public EmailAddress(string name, string smtpAddress) : this(smtpAddress)
        {
            Name = name;
        }

        public string Name { get; set; }
        public string Address { get; set; }
        public ItemId Id { get; set; }
    }

    public class EmailAddressCollection : List<EmailAddress>
    {
        public void Add(string smtpAddress)
        {
            Add(new EmailAddress(smtpAddress));
        }
    }

    /// <summary>A recurrence pattern: its start and, for the interval patterns, its interval.</summary>
    public abstract partial class Recurrence
    {
        protected Recurrence(DateTime startDate)
        {
            StartDate = startDate;
        }

        public DateTime StartDate { get; set; }

        /// <summary>Whether the other pattern is of the same kind with the same values.</summary>
        public bool IsSame(Recurrence otherRecurrence)
        {
            return otherRecurrence != null && otherRecurrence.GetType() == GetType() && otherRecurrence.Describe() == Describe();
        }

        protected virtual string Describe()
        {
            return StartDate.Ticks.ToString();
        }

        public abstract class IntervalPattern : Recurrence
        {
            protected IntervalPattern(DateTime startDate, int interval) : base(startDate)
            {
                Interval = interval;
            }

            public int Interval { get; set; }

            protected override string Describe()
            {
                return base.Describe() + "/" + Interval;
            }
        }

        public sealed class DailyPattern : IntervalPattern
        {
            public DailyPattern(DateTime startDate, int interval) : base(startDate, interval)
            {
            }
        }

        public sealed class WeeklyPattern : IntervalPattern
        {
            private DayOfWeek? firstDayOfWeek;

            public WeeklyPattern(DateTime startDate, int interval, params DayOfTheWeek[] daysOfTheWeek) : base(startDate, interval)
            {
                DaysOfTheWeek = new List<DayOfTheWeek>(daysOfTheWeek);
            }

            public List<DayOfTheWeek> DaysOfTheWeek { get; }

            public bool HasFirstDayOfWeek => firstDayOfWeek.HasValue;

            public DayOfWeek FirstDayOfWeek
            {
                get => firstDayOfWeek ?? DayOfWeek.Sunday;
                set => firstDayOfWeek = value;
            }

            protected override string Describe()
            {
                return base.Describe() + "/" + FirstDayOfWeek + "/" + string.Join(",", DaysOfTheWeek);
            }
        }

        public sealed class MonthlyPattern : IntervalPattern
        {
            public MonthlyPattern(DateTime startDate, int interval, int dayOfMonth) : base(startDate, interval)
            {
                DayOfMonth = dayOfMonth;
            }

            public int DayOfMonth { get; set; }

            protected override string Describe()
            {
                return base.Describe() + "/" + DayOfMonth;
            }
        }

        public sealed class RelativeMonthlyPattern : IntervalPattern
        {
            public RelativeMonthlyPattern(DateTime startDate, int interval, DayOfTheWeek dayOfTheWeek, DayOfTheWeekIndex dayOfTheWeekIndex) : base(startDate, interval)
            {
                DayOfTheWeek = dayOfTheWeek;
                DayOfTheWeekIndex = dayOfTheWeekIndex;
            }

            public DayOfTheWeek DayOfTheWeek { get; set; }
            public DayOfTheWeekIndex DayOfTheWeekIndex { get; set; }

            protected override string Describe()
            {
                return base.Describe() + "/" + DayOfTheWeek + "/" + DayOfTheWeekIndex;
            }
        }

        public sealed class YearlyPattern : Recurrence
        {
            public YearlyPattern(DateTime startDate, Month month, int dayOfMonth) : base(startDate)
            {
                Month = month;
                DayOfMonth = dayOfMonth;
            }

            public Month Month { get; set; }
            public int DayOfMonth { get; set; }

            protected override string Describe()
            {
                return base.Describe() + "/" + Month + "/" + DayOfMonth;
            }
        }

        public sealed class RelativeYearlyPattern : Recurrence
        {
            public RelativeYearlyPattern(DateTime startDate, Month month, DayOfTheWeek dayOfTheWeek, DayOfTheWeekIndex dayOfTheWeekIndex) : base(startDate)
            {
                Month = month;
                DayOfTheWeek = dayOfTheWeek;
                DayOfTheWeekIndex = dayOfTheWeekIndex;
            }

            public Month Month { get; set; }
            public DayOfTheWeek DayOfTheWeek { get; set; }
            public DayOfTheWeekIndex DayOfTheWeekIndex { get; set; }

            protected override string Describe()
            {
                return base.Describe() + "/" + Month + "/" + DayOfTheWeek + "/" + DayOfTheWeekIndex;
            }
        }
    }

    public class MessageBody
    {
        public MessageBody(BodyType bodyType, string text)
        {
            BodyType = bodyType;
            Text = text;
        }

        public BodyType BodyType { get; set; }
        public string Text { get; set; }

        public static implicit operator MessageBody(string textBody)
        {
            return new MessageBody(BodyType.Text, textBody);
        }

        public static implicit operator string(MessageBody messageBody)
        {
            return messageBody?.Text;
        }
    }

    public class MimeContent
    {
        public MimeContent(string characterSet, byte[] content)
        {
            CharacterSet = characterSet;
            Content = content;
        }

        public string CharacterSet { get; set; }
        public byte[] Content { get; set; }

        /// <summary>The content as text, in its character set.</summary>
        public override string ToString()
        {
            return Content == null ? string.Empty : System.Text.Encoding.GetEncoding(CharacterSet ?? "utf-8").GetString(Content);
        }
    }

    public abstract class Attachment
    {
        public string Name { get; set; }
        public string ContentType { get; set; }
        public string ContentId { get; set; }
        public bool IsInline { get; set; }
    }

    public class AttachmentCollection : List<Attachment>
    {
    }

    public class FileAttachment : Attachment
    {
        public string FileName { get; set; }
        public byte[] Content { get; set; }
        public void Load(CancellationToken token) => throw ExchangeService.Unreachable();
    }

    public class ItemAttachment : Attachment
    {
        public Item Item { get; set; }
    }

    public partial class ItemView
    {
        public ItemView(int pageSize, int offset, OffsetBasePoint offsetBasePoint)
        {
            PageSize = pageSize;
            Offset = offset;
            OffsetBasePoint = offsetBasePoint;
        }

        public int PageSize { get; }
        public int Offset { get; }
        public OffsetBasePoint OffsetBasePoint { get; }
        public PropertySet PropertySet { get; set; }
    }

    public class FolderView
    {
        public FolderView(int pageSize)
        {
            PageSize = pageSize;
        }

        public int PageSize { get; }
        public PropertySet PropertySet { get; set; }
        public FolderTraversal Traversal { get; set; }
    }

    public partial class FindItemsResults<TItem> : List<TItem> where TItem : Item
    {
        public bool MoreAvailable { get; set; }
    }

    public partial class FindFoldersResults : List<Folder>
    {
        public bool MoreAvailable { get; set; }
    }

    public class NameResolution
    {
        public EmailAddress Mailbox { get; set; }
        public Contact Contact { get; set; }
    }

    public class NameResolutionCollection : List<NameResolution>
    {
    }

    public abstract class SearchFilter
    {
        public sealed class IsEqualTo : SearchFilter
        {
            public IsEqualTo(PropertyDefinitionBase propertyDefinition, object value)
            {
                PropertyDefinition = propertyDefinition;
                Value = value;
            }

            public PropertyDefinitionBase PropertyDefinition { get; }
            public object Value { get; }
        }
    }

    /// <summary>A change that the server tells of (a subscription's notification).</summary>
    public abstract class NotificationEvent
    {
    }

    /// <summary>A reply or forward made from an item; sending it needs the server.</summary>
    public class ResponseMessage
    {
        public string Subject { get; set; }
        public MessageBody Body { get; set; }
        public EmailAddressCollection ToRecipients { get; } = new();
        public EmailAddressCollection CcRecipients { get; } = new();
        public EmailAddressCollection BccRecipients { get; } = new();

        public void Send(CancellationToken token)
        {
            throw ExchangeService.Unreachable();
        }

        public void SendAndSaveCopy(WellKnownFolderName destinationFolderName, CancellationToken token)
        {
            throw ExchangeService.Unreachable();
        }
    }

    public enum Month
    {
        January = 1, February, March, April, May, June, July, August, September, October, November, December,
    }
}
