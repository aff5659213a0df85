/*
 * Models a calendar folder as a DataItem with per-column change tracking over FolderColumn bits.
 * It covers the folder's place in the tree, remote identity, display settings, and principal and
 * privilege data. Every stored property reads through VerifyPartialRead and writes through a
 * setter that ORs its column bit into modificationBits, unless an equal value is written to an
 * already loaded column. An unloaded column also gets ClearPartialReadFlag after the write. The
 * internal constructor fills all fields directly with no bits set, while the parameterless one
 * leaves defaults. IsRoot, HasSubfolders and the flag helpers are built on the tracked properties,
 * so they go through the same checks.
 */
using OfficeSuite.Calendar.Domain;
using GalreRex.Dav.Domain.Enums;
using ResourceTypes = GalreRex.Dav.Domain.Enums.ResourceTypes;
using UserPrivileges = GalreRex.Dav.Domain.Enums.UserPrivileges;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Storage.Enums;

namespace OfficeSuite.Calendar.Storage.Entities;

public class Folder : DataItem, INamedObject, IFolder, IHasParentFolderId, IHasReadOnlyParentFolderId, IHasFolderFlags,
    IHasReadOnlyFolderFlags, IHasReadOnlyRemoteId, IHasSubfoldersCount, IHasReadOnlySubfoldersCount, IHasRemoteId,
    IHasRemoteVersionId, IHasUid, IHasLocal, IHasIsRoot
{
    /// <summary>
    /// Backing fields for the tracked columns. The internal constructor writes them directly and
    /// marks nothing modified.
    /// </summary>
    private SyncStatus syncStatus;
    private ulong? parentFolderId;
    private bool? isChecked;
    private bool isExpanded;
    private bool local;
    private string remoteId;
    private string remoteVersionId;
    private string name;
    private CalendarComponents components;
    private ResourceTypes resourceTypes;
    private FolderFlags folderFlags;
    private string resourceClass;
    private string supportedReportSet;
    private string color;
    private string description;
    private string calendarTimeZone;
    private bool? defaultCalendar;
    private int? orderIndex;
    private EventTransparency scheduleTransparency;
    private string userPrincipal;
    private UserPrivileges userPrivileges;
    private string principalRoot;
    private bool isCurrentPrincipal;
    private ulong subfoldersCount;

    /// <summary>
    /// A folder with no parent id counts as a root. A parent id of 0 is still a value, so such a
    /// folder is not a root.
    /// </summary>
    public bool IsRoot => !this.ParentFolderId.HasValue;

    /// <summary>
    /// Adds bits via the FolderFlags property, so the read is checked and the write tracked: flags
    /// 0b01 with ops 0b10 become 0b11. Setting bits already present leaves the value equal and, on
    /// a loaded column, sets no modification bit.
    /// </summary>
    public void SetFolderFlags(FolderFlags ops) => this.FolderFlags |= ops;

    /// <summary>
    /// Removes the given bits by ANDing with their complement: 0b11 with ops 0b10 leaves 0b01.
    /// Passing bits that are not set leaves the value equal, so a loaded column stays unmodified.
    /// </summary>
    public void ClearFolderFlags(FolderFlags ops) =>
        this.FolderFlags &= ~ops;

    /// <summary>
    /// True for any nonzero SubfoldersCount, read through its getter. The count is a stored column,
    /// not computed from child folders here.
    /// </summary>
    public bool HasSubfolders => this.SubfoldersCount != 0UL;

    /// <summary>
    /// Used to materialize a stored folder. All its values go straight into fields, bypassing
    /// setters, so the new object starts with no modification bits.
    /// </summary>
    internal Folder(
        SyncStatus syncStatus,
        ulong? parentFolderId,
        bool? isChecked,
        bool isExpanded,
        bool local,
        string remoteId,
        string remoteVersionId,
        string name,
        CalendarComponents components,
        ResourceTypes resourceTypes,
        FolderFlags folderFlags,
        string resourceClass,
        string supportedReportSet,
        string color,
        string description,
        string calendarTimeZone,
        bool? defaultCalendar,
        int? orderIndex,
        EventTransparency scheduleTransparency,
        string userPrincipal,
        UserPrivileges userPrivileges,
        string principalRoot,
        bool isCurrentPrincipal,
        ulong subfoldersCount)
    {
        this.syncStatus = syncStatus;
        this.parentFolderId = parentFolderId;
        this.isChecked = isChecked;
        this.isExpanded = isExpanded;
        this.local = local;
        this.remoteId = remoteId;
        this.remoteVersionId = remoteVersionId;
        this.name = name;
        this.components = components;
        this.resourceTypes = resourceTypes;
        this.folderFlags = folderFlags;
        this.resourceClass = resourceClass;
        this.supportedReportSet = supportedReportSet;
        this.color = color;
        this.description = description;
        this.calendarTimeZone = calendarTimeZone;
        this.defaultCalendar = defaultCalendar;
        this.orderIndex = orderIndex;
        this.scheduleTransparency = scheduleTransparency;
        this.userPrincipal = userPrincipal;
        this.userPrivileges = userPrivileges;
        this.principalRoot = principalRoot;
        this.isCurrentPrincipal = isCurrentPrincipal;
        this.subfoldersCount = subfoldersCount;
    }

    /// <summary>
    /// Leaves every field at its default, so ParentFolderId holds null and SubfoldersCount holds 0
    /// until they are set.
    /// </summary>
    public Folder()
    {
    }

    public SyncStatus SyncStatus
    {
        get
        {
            this.VerifyPartialRead((ulong)FolderColumn.SyncStatus);
            return this.syncStatus;
        }
        set
        {
            // OnBeforeSetterInvoked is called before anything else, even when the value then turns
            // out to be unchanged.
            this.OnBeforeSetterInvoked();
            var isLoaded = this.IsPropertyLoaded((ulong)FolderColumn.SyncStatus);
            // Enum values compare by their underlying number. An equal status on a loaded column
            // returns without marking the column.
            if (value == this.syncStatus && isLoaded)
                return;
            this.modificationBits |= (ulong)FolderColumn.SyncStatus;
            this.syncStatus = value;
            if (isLoaded)
                return;
            // Only a column that was not loaded reaches this call, after the new value is already
            // stored.
            this.ClearPartialReadFlag((ulong)FolderColumn.SyncStatus);
        }
    }

    public ulong? ParentFolderId
    {
        get
        {
            // IsRoot depends on this getter, so its partial-read check applies whenever root
            // status is asked.
            this.VerifyPartialRead((ulong)FolderColumn.ParentFolderId);
            return this.parentFolderId;
        }
        set
        {
            this.OnBeforeSetterInvoked();
            var isLoaded = this.IsPropertyLoaded((ulong)FolderColumn.ParentFolderId);
            var parentFolderId = this.parentFolderId;
            // Null-aware test: moving from null to parent 0 is a change, because HasValue differs
            // even though GetValueOrDefault gives 0 both times. It also flips IsRoot.
            if (value.GetValueOrDefault() == parentFolderId.GetValueOrDefault() &&
                value.HasValue == parentFolderId.HasValue && isLoaded)
                return;
            this.modificationBits |= (ulong)FolderColumn.ParentFolderId;
            this.parentFolderId = value;
            if (isLoaded)
                return;
            this.ClearPartialReadFlag((ulong)FolderColumn.ParentFolderId);
        }
    }

    /// <summary>
    /// Three-state value: null, false and true are distinct, so changing a false IsChecked to null
    /// is recorded as a modification.
    /// </summary>
    public bool? IsChecked
    {
        get
        {
            this.VerifyPartialRead((ulong)FolderColumn.IsChecked);
            return this.isChecked;
        }
        set
        {
            this.OnBeforeSetterInvoked();
            var isLoaded = this.IsPropertyLoaded((ulong)FolderColumn.IsChecked);
            var isChecked = this.isChecked;
            // Same null-aware comparison as ParentFolderId. Writing true over a loaded true
            // returns early.
            if (value.GetValueOrDefault() == isChecked.GetValueOrDefault() &&
                value.HasValue == isChecked.HasValue && isLoaded)
                return;
            this.modificationBits |= (ulong)FolderColumn.IsChecked;
            this.isChecked = value;
            if (isLoaded)
                return;
            this.ClearPartialReadFlag((ulong)FolderColumn.IsChecked);
        }
    }

    public bool IsExpanded
    {
        get
        {
            this.VerifyPartialRead((ulong)FolderColumn.IsExpanded);
            return this.isExpanded;
        }
        set
        {
            this.OnBeforeSetterInvoked();
            var isLoaded = this.IsPropertyLoaded((ulong)FolderColumn.IsExpanded);
            // Plain bool comparison. Toggling IsExpanded marks only its own column.
            if (value == this.isExpanded && isLoaded)
                return;
            this.modificationBits |= (ulong)FolderColumn.IsExpanded;
            this.isExpanded = value;
            if (isLoaded)
                return;
            this.ClearPartialReadFlag((ulong)FolderColumn.IsExpanded);
        }
    }

    public bool Local
    {
        get
        {
            this.VerifyPartialRead((ulong)FolderColumn.Local);
            return this.local;
        }
        set
        {
            this.OnBeforeSetterInvoked();
            var isLoaded = this.IsPropertyLoaded((ulong)FolderColumn.Local);
            // An unchanged Local on a column that was not loaded still sets the modification bit,
            // since the early return needs both equality and loaded state.
            if (value == this.local && isLoaded)
                return;
            this.modificationBits |= (ulong)FolderColumn.Local;
            this.local = value;
            if (isLoaded)
                return;
            this.ClearPartialReadFlag((ulong)FolderColumn.Local);
        }
    }

    public string RemoteId
    {
        get
        {
            this.VerifyPartialRead((ulong)FolderColumn.RemoteId);
            return this.remoteId;
        }
        set
        {
            this.OnBeforeSetterInvoked();
            var isLoaded = this.IsPropertyLoaded((ulong)FolderColumn.RemoteId);
            // String == compares contents ordinally and case-sensitively, so an id differing only
            // in letter case is recorded as a change. Null and an empty string also differ.
            if (value == this.remoteId && isLoaded)
                return;
            this.modificationBits |= (ulong)FolderColumn.RemoteId;
            this.remoteId = value;
            if (isLoaded)
                return;
            this.ClearPartialReadFlag((ulong)FolderColumn.RemoteId);
        }
    }

    public string RemoteVersionId
    {
        get
        {
            this.VerifyPartialRead((ulong)FolderColumn.RemoteVersionId);
            return this.remoteVersionId;
        }
        set
        {
            this.OnBeforeSetterInvoked();
            var isLoaded = this.IsPropertyLoaded((ulong)FolderColumn.RemoteVersionId);
            // Same content comparison for the version id. Writing the same string on a loaded
            // column leaves modificationBits alone.
            if (value == this.remoteVersionId && isLoaded)
                return;
            this.modificationBits |= (ulong)FolderColumn.RemoteVersionId;
            this.remoteVersionId = value;
            if (isLoaded)
                return;
            this.ClearPartialReadFlag((ulong)FolderColumn.RemoteVersionId);
        }
    }

    public string Name
    {
        get
        {
            this.VerifyPartialRead((ulong)FolderColumn.Name);
            return this.name;
        }
        set
        {
            this.OnBeforeSetterInvoked();
            var isLoaded = this.IsPropertyLoaded((ulong)FolderColumn.Name);
            // A renamed folder marks only the Name bit. The OR leaves the other columns' bits as
            // they were.
            if (value == this.name && isLoaded)
                return;
            this.modificationBits |= (ulong)FolderColumn.Name;
            this.name = value;
            if (isLoaded)
                return;
            this.ClearPartialReadFlag((ulong)FolderColumn.Name);
        }
    }

    public CalendarComponents Components
    {
        get
        {
            this.VerifyPartialRead((ulong)FolderColumn.Components);
            return this.components;
        }
        set
        {
            this.OnBeforeSetterInvoked();
            var isLoaded = this.IsPropertyLoaded((ulong)FolderColumn.Components);
            // Components is an enum compared as a whole, so any bit difference counts as a change.
            if (value == this.components && isLoaded)
                return;
            this.modificationBits |= (ulong)FolderColumn.Components;
            this.components = value;
            if (isLoaded)
                return;
            this.ClearPartialReadFlag((ulong)FolderColumn.Components);
        }
    }

    public ResourceTypes ResourceTypes
    {
        get
        {
            this.VerifyPartialRead((ulong)FolderColumn.ResourceTypes);
            return this.resourceTypes;
        }
        set
        {
            this.OnBeforeSetterInvoked();
            var isLoaded = this.IsPropertyLoaded((ulong)FolderColumn.ResourceTypes);
            // As with Components, the complete ResourceTypes value is compared and stored. The
            // setter replaces the value rather than merging into it.
            if (value == this.resourceTypes && isLoaded)
                return;
            this.modificationBits |= (ulong)FolderColumn.ResourceTypes;
            this.resourceTypes = value;
            if (isLoaded)
                return;
            this.ClearPartialReadFlag((ulong)FolderColumn.ResourceTypes);
        }
    }

    public FolderFlags FolderFlags
    {
        get
        {
            this.VerifyPartialRead((ulong)FolderColumn.FolderFlags);
            return this.folderFlags;
        }
        set
        {
            this.OnBeforeSetterInvoked();
            var isLoaded = this.IsPropertyLoaded((ulong)FolderColumn.FolderFlags);
            // SetFolderFlags and ClearFolderFlags both land here, so their results are tracked
            // like a direct assignment.
            if (value == this.folderFlags && isLoaded)
                return;
            this.modificationBits |= (ulong)FolderColumn.FolderFlags;
            this.folderFlags = value;
            if (isLoaded)
                return;
            this.ClearPartialReadFlag((ulong)FolderColumn.FolderFlags);
        }
    }

    public string ResourceClass
    {
        get
        {
            this.VerifyPartialRead((ulong)FolderColumn.ResourceClass);
            return this.resourceClass;
        }
        set
        {
            this.OnBeforeSetterInvoked();
            var isLoaded = this.IsPropertyLoaded((ulong)FolderColumn.ResourceClass);
            // Value comparison: null written over null on a loaded column returns early.
            if (value == this.resourceClass && isLoaded)
                return;
            this.modificationBits |= (ulong)FolderColumn.ResourceClass;
            this.resourceClass = value;
            if (isLoaded)
                return;
            this.ClearPartialReadFlag((ulong)FolderColumn.ResourceClass);
        }
    }

    public string SupportedReportSet
    {
        get
        {
            this.VerifyPartialRead((ulong)FolderColumn.SupportedReportSet);
            return this.supportedReportSet;
        }
        set
        {
            this.OnBeforeSetterInvoked();
            var isLoaded = this.IsPropertyLoaded((ulong)FolderColumn.SupportedReportSet);
            // SupportedReportSet is held as a single string and compared as one. No parsing
            // happens in this setter.
            if (value == this.supportedReportSet && isLoaded)
                return;
            this.modificationBits |= (ulong)FolderColumn.SupportedReportSet;
            this.supportedReportSet = value;
            if (isLoaded)
                return;
            this.ClearPartialReadFlag((ulong)FolderColumn.SupportedReportSet);
        }
    }

    public string Color
    {
        get
        {
            this.VerifyPartialRead((ulong)FolderColumn.Color);
            return this.color;
        }
        set
        {
            this.OnBeforeSetterInvoked();
            var isLoaded = this.IsPropertyLoaded((ulong)FolderColumn.Color);
            // Color is stored as given. The setter does no format check, only the equality test.
            if (value == this.color && isLoaded)
                return;
            this.modificationBits |= (ulong)FolderColumn.Color;
            this.color = value;
            if (isLoaded)
                return;
            this.ClearPartialReadFlag((ulong)FolderColumn.Color);
        }
    }

    public string Description
    {
        get
        {
            this.VerifyPartialRead((ulong)FolderColumn.Description);
            return this.description;
        }
        set
        {
            this.OnBeforeSetterInvoked();
            var isLoaded = this.IsPropertyLoaded((ulong)FolderColumn.Description);
            // Description follows the string pattern. An unloaded column is marked modified even
            // for an equal value.
            if (value == this.description && isLoaded)
                return;
            this.modificationBits |= (ulong)FolderColumn.Description;
            this.description = value;
            if (isLoaded)
                return;
            this.ClearPartialReadFlag((ulong)FolderColumn.Description);
        }
    }

    public string CalendarTimeZone
    {
        get
        {
            this.VerifyPartialRead((ulong)FolderColumn.CalendarTimeZone);
            return this.calendarTimeZone;
        }
        set
        {
            this.OnBeforeSetterInvoked();
            var isLoaded = this.IsPropertyLoaded((ulong)FolderColumn.CalendarTimeZone);
            // The time zone is kept as a string. Changing it sets only the CalendarTimeZone bit.
            if (value == this.calendarTimeZone && isLoaded)
                return;
            this.modificationBits |= (ulong)FolderColumn.CalendarTimeZone;
            this.calendarTimeZone = value;
            if (isLoaded)
                return;
            this.ClearPartialReadFlag((ulong)FolderColumn.CalendarTimeZone);
        }
    }

    /// <summary>
    /// Nullable flag: null, false and true are three distinct stored states.
    /// </summary>
    public bool? DefaultCalendar
    {
        get
        {
            this.VerifyPartialRead((ulong)FolderColumn.DefaultCalendar);
            return this.defaultCalendar;
        }
        set
        {
            this.OnBeforeSetterInvoked();
            var isLoaded = this.IsPropertyLoaded((ulong)FolderColumn.DefaultCalendar);
            var defaultCalendar = this.defaultCalendar;
            // Null-aware test: going from false to null is a change, because HasValue differs
            // while GetValueOrDefault gives false both times.
            if (value.GetValueOrDefault() == defaultCalendar.GetValueOrDefault() &&
                value.HasValue == defaultCalendar.HasValue && isLoaded)
                return;
            this.modificationBits |= (ulong)FolderColumn.DefaultCalendar;
            this.defaultCalendar = value;
            if (isLoaded)
                return;
            this.ClearPartialReadFlag((ulong)FolderColumn.DefaultCalendar);
        }
    }

    public int? OrderIndex
    {
        get
        {
            this.VerifyPartialRead((ulong)FolderColumn.OrderIndex);
            return this.orderIndex;
        }
        set
        {
            this.OnBeforeSetterInvoked();
            var isLoaded = this.IsPropertyLoaded((ulong)FolderColumn.OrderIndex);
            var orderIndex = this.orderIndex;
            // As with the other nullable columns, null versus 0 counts as a change here: both give
            // 0 from GetValueOrDefault but differ in HasValue.
            if (value.GetValueOrDefault() == orderIndex.GetValueOrDefault() &&
                value.HasValue == orderIndex.HasValue && isLoaded)
                return;
            this.modificationBits |= (ulong)FolderColumn.OrderIndex;
            this.orderIndex = value;
            if (isLoaded)
                return;
            this.ClearPartialReadFlag((ulong)FolderColumn.OrderIndex);
        }
    }

    public EventTransparency ScheduleTransparency
    {
        get
        {
            this.VerifyPartialRead((ulong)FolderColumn.ScheduleTransparency);
            return this.scheduleTransparency;
        }
        set
        {
            this.OnBeforeSetterInvoked();
            var isLoaded = this.IsPropertyLoaded((ulong)FolderColumn.ScheduleTransparency);
            // Enum comparison by underlying value. An equal value on a loaded column means no bit
            // is set.
            if (value == this.scheduleTransparency && isLoaded)
                return;
            this.modificationBits |= (ulong)FolderColumn.ScheduleTransparency;
            this.scheduleTransparency = value;
            if (isLoaded)
                return;
            this.ClearPartialReadFlag((ulong)FolderColumn.ScheduleTransparency);
        }
    }

    public string UserPrincipal
    {
        get
        {
            this.VerifyPartialRead((ulong)FolderColumn.UserPrincipal);
            return this.userPrincipal;
        }
        set
        {
            this.OnBeforeSetterInvoked();
            var isLoaded = this.IsPropertyLoaded((ulong)FolderColumn.UserPrincipal);
            // Same content comparison as the other strings. The principal is stored without any
            // lookup.
            if (value == this.userPrincipal && isLoaded)
                return;
            this.modificationBits |= (ulong)FolderColumn.UserPrincipal;
            this.userPrincipal = value;
            if (isLoaded)
                return;
            this.ClearPartialReadFlag((ulong)FolderColumn.UserPrincipal);
        }
    }

    public UserPrivileges UserPrivileges
    {
        get
        {
            this.VerifyPartialRead((ulong)FolderColumn.UserPrivileges);
            return this.userPrivileges;
        }
        set
        {
            this.OnBeforeSetterInvoked();
            var isLoaded = this.IsPropertyLoaded((ulong)FolderColumn.UserPrivileges);
            // UserPrivileges is compared as a whole enum value, so adding or removing any single
            // bit is recorded as a change.
            if (value == this.userPrivileges && isLoaded)
                return;
            this.modificationBits |= (ulong)FolderColumn.UserPrivileges;
            this.userPrivileges = value;
            if (isLoaded)
                return;
            this.ClearPartialReadFlag((ulong)FolderColumn.UserPrivileges);
        }
    }

    public string PrincipalRoot
    {
        get
        {
            this.VerifyPartialRead((ulong)FolderColumn.PrincipalRoot);
            return this.principalRoot;
        }
        set
        {
            this.OnBeforeSetterInvoked();
            var isLoaded = this.IsPropertyLoaded((ulong)FolderColumn.PrincipalRoot);
            // Value comparison for PrincipalRoot. An unloaded column is written and then cleared
            // with ClearPartialReadFlag.
            if (value == this.principalRoot && isLoaded)
                return;
            this.modificationBits |= (ulong)FolderColumn.PrincipalRoot;
            this.principalRoot = value;
            if (isLoaded)
                return;
            this.ClearPartialReadFlag((ulong)FolderColumn.PrincipalRoot);
        }
    }

    public bool IsCurrentPrincipal
    {
        get
        {
            this.VerifyPartialRead((ulong)FolderColumn.IsCurrentPrincipal);
            return this.isCurrentPrincipal;
        }
        set
        {
            this.OnBeforeSetterInvoked();
            var isLoaded = this.IsPropertyLoaded((ulong)FolderColumn.IsCurrentPrincipal);
            // Plain bool. Switching IsCurrentPrincipal marks only its own column.
            if (value == this.isCurrentPrincipal && isLoaded)
                return;
            this.modificationBits |= (ulong)FolderColumn.IsCurrentPrincipal;
            this.isCurrentPrincipal = value;
            if (isLoaded)
                return;
            this.ClearPartialReadFlag((ulong)FolderColumn.IsCurrentPrincipal);
        }
    }

    /// <summary>
    /// Stored count read by HasSubfolders. Nothing in this class updates it when subfolders are
    /// added or removed.
    /// </summary>
    public ulong SubfoldersCount
    {
        get
        {
            this.VerifyPartialRead((ulong)FolderColumn.SubfoldersCount);
            return this.subfoldersCount;
        }
        set
        {
            this.OnBeforeSetterInvoked();
            var isLoaded = this.IsPropertyLoaded((ulong)FolderColumn.SubfoldersCount);
            // Unsigned count compared by value. Setting 0 on a loaded 0 returns early, leaving
            // HasSubfolders false without a modification bit.
            if (value == this.subfoldersCount && isLoaded)
                return;
            this.modificationBits |= (ulong)FolderColumn.SubfoldersCount;
            this.subfoldersCount = value;
            if (isLoaded)
                return;
            // The last step of the setter: the new count is already in the field before the
            // partial-read flag is cleared.
            this.ClearPartialReadFlag((ulong)FolderColumn.SubfoldersCount);
        }
    }
}
