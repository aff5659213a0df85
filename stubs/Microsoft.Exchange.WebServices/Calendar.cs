// Stand-in for the Exchange Web Services client: the appointment, attendee and calendar-folder model that the suite's
// Exchange calendar synchronizers and event factories read. It keeps the values that are set, as the other items do; every
// call that would go to a server fails as an unreachable server does.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Microsoft.Exchange.WebServices.Data
{
    public partial class Appointment
    {
        public DateTime End { get => Get<DateTime>(); set => Set(value); }
        public TimeZoneInfo EndTimeZone { get => Get<TimeZoneInfo>(); set => Set(value); }
        public string Location { get => Get<string>(); set => Set(value); }
        public EmailAddress Organizer { get => Get<EmailAddress>(); set => Set(value); }
        public AttendeeCollection RequiredAttendees { get => Get<AttendeeCollection>() ?? Attendees(); }
        public AttendeeCollection OptionalAttendees { get => Get<AttendeeCollection>() ?? Attendees(); }
        public AttendeeCollection Resources { get => Get<AttendeeCollection>() ?? Attendees(); }
        public LegacyFreeBusyStatus LegacyFreeBusyStatus { get => Get<LegacyFreeBusyStatus>(); set => Set(value); }
        public int ReminderMinutesBeforeStart { get => Get<int>(); set => Set(value); }
        public string ICalUid { get => Get<string>(); set => Set(value); }
        public DateTime? ICalRecurrenceId { get => Get<DateTime?>(); set => Set(value); }
        public DateTime LastModifiedTime { get => Get<DateTime>(); set => Set(value); }
        public OccurrenceInfoCollection ModifiedOccurrences { get => Get<OccurrenceInfoCollection>(); set => Set(value); }
        public DeletedOccurrenceInfoCollection DeletedOccurrences { get => Get<DeletedOccurrenceInfoCollection>(); set => Set(value); }

        /// <summary>An attendee list that the server gave empty, kept as the item's other values are.</summary>
        private AttendeeCollection Attendees([CallerMemberName] string name = null)
        {
            var attendees = new AttendeeCollection();
            Set(attendees, name);
            return attendees;
        }
    }

    /// <summary>An attendee of a meeting: its address and its answer.</summary>
    public class Attendee : EmailAddress
    {
        public Attendee(string smtpAddress) : base(smtpAddress)
        {
        }

        public Attendee(string name, string smtpAddress) : base(name, smtpAddress)
        {
        }

        public MeetingResponseType? ResponseType { get; set; }
    }

    public class AttendeeCollection : List<Attendee>
    {
    }

    /// <summary>One changed occurrence of a series: its item and the start it had in the series.</summary>
    public class OccurrenceInfo
    {
        public ItemId ItemId { get; set; }
        public DateTime OriginalStart { get; set; }
    }

    public class OccurrenceInfoCollection : List<OccurrenceInfo>
    {
    }

    /// <summary>One removed occurrence of a series, by the start it had.</summary>
    public class DeletedOccurrenceInfo
    {
        public DateTime OriginalStart { get; set; }
    }

    public class DeletedOccurrenceInfoCollection : List<DeletedOccurrenceInfo>
    {
    }

    /// <summary>A calendar folder; the principal is the owner of a calendar that another user shared.</summary>
    public class CalendarFolder : Folder
    {
        public CalendarFolder(ExchangeService service) : base(service)
        {
        }

        public string PrincipalAddress { get; set; }
        public string PrincipalName { get; set; }

        public static new CalendarFolder Bind(ExchangeService service, FolderId id, PropertySet propertySet)
        {
            throw ExchangeService.Unreachable();
        }
    }

    /// <summary>A contacts folder (an address book).</summary>
    public class ContactsFolder : Folder
    {
        public ContactsFolder(ExchangeService service) : base(service)
        {
        }
    }

    public partial class FindFoldersResults
    {
        public IList<Folder> Folders => this;
    }

    public partial class FindItemsResults<TItem>
    {
        public IList<TItem> Items => this;
    }

    public partial class ExchangeService
    {
        public FindFoldersResults FindFolders(FolderId parentFolderId, SearchFilter searchFilter, FolderView view)
        {
            throw Unreachable();
        }

        public NameResolutionCollection ResolveName(string nameToResolve, ResolveNameSearchLocation searchScope, bool returnContactDetails)
        {
            throw Unreachable();
        }
    }

    public partial class Folder
    {
        public FindItemsResults<Item> FindItems(SearchFilter searchFilter, ItemView view)
        {
            throw ExchangeService.Unreachable();
        }
    }

    public partial class ItemView
    {
        public ItemView(int pageSize) : this(pageSize, 0, OffsetBasePoint.Beginning)
        {
        }

        public ItemTraversal Traversal { get; set; }
    }

    public abstract partial class ServiceObject
    {
        /// <summary>The extended properties that the item holds, by their definitions.</summary>
        public ExtendedPropertyCollection ExtendedProperties
        {
            get
            {
                var properties = new ExtendedPropertyCollection();
                foreach (var value in values)
                {
                    if (value.Key is ExtendedPropertyDefinition definition)
                    {
                        properties.Add(new ExtendedProperty { PropertyDefinition = definition, Value = value.Value });
                    }
                }
                return properties;
            }
        }
    }

    public class ExtendedProperty
    {
        public ExtendedPropertyDefinition PropertyDefinition { get; set; }
        public object Value { get; set; }
    }

    public class ExtendedPropertyCollection : List<ExtendedProperty>
    {
    }

    [Flags]
    public enum EffectiveRights
    {
        None = 0,
        CreateAssociated = 1,
        CreateContents = 2,
        CreateHierarchy = 4,
        Delete = 8,
        Modify = 16,
        Read = 32,
        ViewPrivateItems = 64,
    }

    public enum PermissionScope
    {
        None,
        Owned,
        All,
    }

    public class UserId
    {
        public string PrimarySmtpAddress { get; set; }
    }

    /// <summary>One user's rights on a folder.</summary>
    public class FolderPermission
    {
        public UserId UserId { get; set; }
        public bool CanCreateItems { get; set; }
        public bool CanCreateSubFolders { get; set; }
        public PermissionScope DeleteItems { get; set; }
        public PermissionScope EditItems { get; set; }
    }

    public class FolderPermissionCollection : List<FolderPermission>
    {
    }

    public partial class Folder
    {
        public EffectiveRights EffectiveRights { get => Get<EffectiveRights>(); set => Set(value); }
        public FolderPermissionCollection Permissions { get => Get<FolderPermissionCollection>() ?? new FolderPermissionCollection(); set => Set(value); }
    }

    public abstract partial class Recurrence
    {
        /// <summary>Whether the series ends, by a date or after a number of occurrences.</summary>
        public bool HasEnd => EndDate.HasValue || NumberOfOccurrences.HasValue;
        public DateTime? EndDate { get; set; }
        public int? NumberOfOccurrences { get; set; }
    }
}
