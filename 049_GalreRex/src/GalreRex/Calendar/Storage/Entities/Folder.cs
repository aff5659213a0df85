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

/// <summary>
/// Calendar folder record; each property owns one bit in modificationBits, from 2 for SyncStatus up
/// to 16777216 (2^24) for SubfoldersCount.
/// </summary>
public class Folder : DataItem, INamedObject, IFolder, IHasParentFolderId, IHasReadOnlyParentFolderId, IHasFolderFlags,
    IHasReadOnlyFolderFlags, IHasReadOnlyRemoteId, IHasSubfoldersCount, IHasReadOnlySubfoldersCount, IHasRemoteId,
    IHasRemoteVersionId, IHasUid, IHasLocal, IHasIsRoot
{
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
    /// A folder with no ParentFolderId is treated as a root; this reads ParentFolderId, so it goes
    /// through its partial-read check.
    /// </summary>
    public bool IsRoot => !this.ParentFolderId.HasValue;

    /// <summary>
    /// Adds the given flags and keeps all existing ones; going through the FolderFlags setter marks
    /// bit 2048 modified only if the result differs or was unloaded.
    /// </summary>
    public void SetFolderFlags(FolderFlags ops) => this.FolderFlags |= ops;

    /// <summary>
    /// Removes only the given flags; for example, clearing 0b0100 from 0b0110 leaves 0b0010.
    /// </summary>
    public void ClearFolderFlags(FolderFlags ops) =>
        this.FolderFlags &= ~ops;

    /// <summary>
    /// Depends only on the stored count, not on any loaded children.
    /// </summary>
    public bool HasSubfolders => this.SubfoldersCount != 0UL;

    /// <summary>
    /// Loads stored values directly into the fields, bypassing setters, so a new instance starts
    /// with no modification bits set.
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

    public Folder()
    {
    }

    public SyncStatus SyncStatus
    {
        get
        {
            this.VerifyPartialRead(2UL);
            return this.syncStatus;
        }
        set
        {
            this.OnBeforeSetterInvoked();
            var isLoaded = this.IsPropertyLoaded(2UL);
            // Unchanged values are skipped only once the property is loaded, so writing the
            // default value to an unloaded property still marks it modified.
            if (value == this.syncStatus && isLoaded)
                return;
            this.modificationBits |= 2UL;
            this.syncStatus = value;
            if (isLoaded)
                return;
            // After a write, the property counts as loaded even if it was never read from storage.
            this.ClearPartialReadFlag(2UL);
        }
    }

    public ulong? ParentFolderId
    {
        get
        {
            this.VerifyPartialRead(4UL);
            return this.parentFolderId;
        }
        set
        {
            this.OnBeforeSetterInvoked();
            var isLoaded = this.IsPropertyLoaded(4UL);
            var parentFolderId = this.parentFolderId;
            // null and 0 are different values here: moving a folder from root (null) to id 0
            // counts as a change.
            if (value.GetValueOrDefault() == parentFolderId.GetValueOrDefault() &&
                value.HasValue == parentFolderId.HasValue && isLoaded)
                return;
            this.modificationBits |= 4UL;
            this.parentFolderId = value;
            if (isLoaded)
                return;
            this.ClearPartialReadFlag(4UL);
        }
    }

    public bool? IsChecked
    {
        get
        {
            this.VerifyPartialRead(8UL);
            return this.isChecked;
        }
        set
        {
            this.OnBeforeSetterInvoked();
            var isLoaded = this.IsPropertyLoaded(8UL);
            var isChecked = this.isChecked;
            // Three states: null, false and true are all distinct, so null to false is recorded as
            // a change.
            if (value.GetValueOrDefault() == isChecked.GetValueOrDefault() &&
                value.HasValue == isChecked.HasValue && isLoaded)
                return;
            this.modificationBits |= 8UL;
            this.isChecked = value;
            if (isLoaded)
                return;
            this.ClearPartialReadFlag(8UL);
        }
    }

    public bool IsExpanded
    {
        get
        {
            this.VerifyPartialRead(16UL);
            return this.isExpanded;
        }
        set
        {
            this.OnBeforeSetterInvoked();
            var isLoaded = this.IsPropertyLoaded(16UL);
            if (value == this.isExpanded && isLoaded)
                return;
            this.modificationBits |= 16UL;
            this.isExpanded = value;
            if (isLoaded)
                return;
            this.ClearPartialReadFlag(16UL);
        }
    }

    public bool Local
    {
        get
        {
            this.VerifyPartialRead(32UL);
            return this.local;
        }
        set
        {
            this.OnBeforeSetterInvoked();
            var isLoaded = this.IsPropertyLoaded(32UL);
            if (value == this.local && isLoaded)
                return;
            this.modificationBits |= 32UL;
            this.local = value;
            if (isLoaded)
                return;
            this.ClearPartialReadFlag(32UL);
        }
    }

    public string RemoteId
    {
        get
        {
            this.VerifyPartialRead(64UL);
            return this.remoteId;
        }
        set
        {
            this.OnBeforeSetterInvoked();
            var isLoaded = this.IsPropertyLoaded(64UL);
            if (value == this.remoteId && isLoaded)
                return;
            this.modificationBits |= 64UL;
            this.remoteId = value;
            if (isLoaded)
                return;
            this.ClearPartialReadFlag(64UL);
        }
    }

    public string RemoteVersionId
    {
        get
        {
            this.VerifyPartialRead(128UL);
            return this.remoteVersionId;
        }
        set
        {
            this.OnBeforeSetterInvoked();
            var isLoaded = this.IsPropertyLoaded(128UL);
            if (value == this.remoteVersionId && isLoaded)
                return;
            this.modificationBits |= 128UL;
            this.remoteVersionId = value;
            if (isLoaded)
                return;
            this.ClearPartialReadFlag(128UL);
        }
    }

    public string Name
    {
        get
        {
            this.VerifyPartialRead(256UL);
            return this.name;
        }
        set
        {
            this.OnBeforeSetterInvoked();
            var isLoaded = this.IsPropertyLoaded(256UL);
            if (value == this.name && isLoaded)
                return;
            this.modificationBits |= 256UL;
            this.name = value;
            if (isLoaded)
                return;
            this.ClearPartialReadFlag(256UL);
        }
    }

    public CalendarComponents Components
    {
        get
        {
            this.VerifyPartialRead(512UL);
            return this.components;
        }
        set
        {
            this.OnBeforeSetterInvoked();
            var isLoaded = this.IsPropertyLoaded(512UL);
            if (value == this.components && isLoaded)
                return;
            this.modificationBits |= 512UL;
            this.components = value;
            if (isLoaded)
                return;
            this.ClearPartialReadFlag(512UL);
        }
    }

    public ResourceTypes ResourceTypes
    {
        get
        {
            this.VerifyPartialRead(1024UL);
            return this.resourceTypes;
        }
        set
        {
            this.OnBeforeSetterInvoked();
            var isLoaded = this.IsPropertyLoaded(1024UL);
            if (value == this.resourceTypes && isLoaded)
                return;
            this.modificationBits |= 1024UL;
            this.resourceTypes = value;
            if (isLoaded)
                return;
            this.ClearPartialReadFlag(1024UL);
        }
    }

    public FolderFlags FolderFlags
    {
        get
        {
            this.VerifyPartialRead(2048UL);
            return this.folderFlags;
        }
        set
        {
            this.OnBeforeSetterInvoked();
            var isLoaded = this.IsPropertyLoaded(2048UL);
            if (value == this.folderFlags && isLoaded)
                return;
            this.modificationBits |= 2048UL;
            this.folderFlags = value;
            if (isLoaded)
                return;
            this.ClearPartialReadFlag(2048UL);
        }
    }

    public string ResourceClass
    {
        get
        {
            this.VerifyPartialRead(4096UL);
            return this.resourceClass;
        }
        set
        {
            this.OnBeforeSetterInvoked();
            var isLoaded = this.IsPropertyLoaded(4096UL);
            if (value == this.resourceClass && isLoaded)
                return;
            this.modificationBits |= 4096UL;
            this.resourceClass = value;
            if (isLoaded)
                return;
            this.ClearPartialReadFlag(4096UL);
        }
    }

    public string SupportedReportSet
    {
        get
        {
            this.VerifyPartialRead(8192UL);
            return this.supportedReportSet;
        }
        set
        {
            this.OnBeforeSetterInvoked();
            var isLoaded = this.IsPropertyLoaded(8192UL);
            if (value == this.supportedReportSet && isLoaded)
                return;
            this.modificationBits |= 8192UL;
            this.supportedReportSet = value;
            if (isLoaded)
                return;
            this.ClearPartialReadFlag(8192UL);
        }
    }

    public string Color
    {
        get
        {
            this.VerifyPartialRead(16384UL);
            return this.color;
        }
        set
        {
            this.OnBeforeSetterInvoked();
            var isLoaded = this.IsPropertyLoaded(16384UL);
            if (value == this.color && isLoaded)
                return;
            this.modificationBits |= 16384UL;
            this.color = value;
            if (isLoaded)
                return;
            this.ClearPartialReadFlag(16384UL);
        }
    }

    public string Description
    {
        get
        {
            this.VerifyPartialRead(32768UL);
            return this.description;
        }
        set
        {
            this.OnBeforeSetterInvoked();
            var isLoaded = this.IsPropertyLoaded(32768UL);
            if (value == this.description && isLoaded)
                return;
            this.modificationBits |= 32768UL;
            this.description = value;
            if (isLoaded)
                return;
            this.ClearPartialReadFlag(32768UL);
        }
    }

    public string CalendarTimeZone
    {
        get
        {
            this.VerifyPartialRead(65536UL);
            return this.calendarTimeZone;
        }
        set
        {
            this.OnBeforeSetterInvoked();
            var isLoaded = this.IsPropertyLoaded(65536UL);
            if (value == this.calendarTimeZone && isLoaded)
                return;
            this.modificationBits |= 65536UL;
            this.calendarTimeZone = value;
            if (isLoaded)
                return;
            this.ClearPartialReadFlag(65536UL);
        }
    }

    public bool? DefaultCalendar
    {
        get
        {
            this.VerifyPartialRead(131072UL);
            return this.defaultCalendar;
        }
        set
        {
            this.OnBeforeSetterInvoked();
            var isLoaded = this.IsPropertyLoaded(131072UL);
            var defaultCalendar = this.defaultCalendar;
            if (value.GetValueOrDefault() == defaultCalendar.GetValueOrDefault() &&
                value.HasValue == defaultCalendar.HasValue && isLoaded)
                return;
            this.modificationBits |= 131072UL;
            this.defaultCalendar = value;
            if (isLoaded)
                return;
            this.ClearPartialReadFlag(131072UL);
        }
    }

    public int? OrderIndex
    {
        get
        {
            this.VerifyPartialRead(262144UL);
            return this.orderIndex;
        }
        set
        {
            this.OnBeforeSetterInvoked();
            var isLoaded = this.IsPropertyLoaded(262144UL);
            var orderIndex = this.orderIndex;
            // A null OrderIndex is different from 0, so null to 0 marks bit 262144 modified.
            if (value.GetValueOrDefault() == orderIndex.GetValueOrDefault() &&
                value.HasValue == orderIndex.HasValue && isLoaded)
                return;
            this.modificationBits |= 262144UL;
            this.orderIndex = value;
            if (isLoaded)
                return;
            this.ClearPartialReadFlag(262144UL);
        }
    }

    public EventTransparency ScheduleTransparency
    {
        get
        {
            this.VerifyPartialRead(524288UL);
            return this.scheduleTransparency;
        }
        set
        {
            this.OnBeforeSetterInvoked();
            var isLoaded = this.IsPropertyLoaded(524288UL);
            if (value == this.scheduleTransparency && isLoaded)
                return;
            this.modificationBits |= 524288UL;
            this.scheduleTransparency = value;
            if (isLoaded)
                return;
            this.ClearPartialReadFlag(524288UL);
        }
    }

    public string UserPrincipal
    {
        get
        {
            this.VerifyPartialRead(1048576UL);
            return this.userPrincipal;
        }
        set
        {
            this.OnBeforeSetterInvoked();
            var isLoaded = this.IsPropertyLoaded(1048576UL);
            if (value == this.userPrincipal && isLoaded)
                return;
            this.modificationBits |= 1048576UL;
            this.userPrincipal = value;
            if (isLoaded)
                return;
            this.ClearPartialReadFlag(1048576UL);
        }
    }

    public UserPrivileges UserPrivileges
    {
        get
        {
            this.VerifyPartialRead(2097152UL);
            return this.userPrivileges;
        }
        set
        {
            this.OnBeforeSetterInvoked();
            var isLoaded = this.IsPropertyLoaded(2097152UL);
            if (value == this.userPrivileges && isLoaded)
                return;
            this.modificationBits |= 2097152UL;
            this.userPrivileges = value;
            if (isLoaded)
                return;
            this.ClearPartialReadFlag(2097152UL);
        }
    }

    public string PrincipalRoot
    {
        get
        {
            this.VerifyPartialRead(4194304UL);
            return this.principalRoot;
        }
        set
        {
            this.OnBeforeSetterInvoked();
            var isLoaded = this.IsPropertyLoaded(4194304UL);
            if (value == this.principalRoot && isLoaded)
                return;
            this.modificationBits |= 4194304UL;
            this.principalRoot = value;
            if (isLoaded)
                return;
            this.ClearPartialReadFlag(4194304UL);
        }
    }

    public bool IsCurrentPrincipal
    {
        get
        {
            this.VerifyPartialRead(8388608UL);
            return this.isCurrentPrincipal;
        }
        set
        {
            this.OnBeforeSetterInvoked();
            var isLoaded = this.IsPropertyLoaded(8388608UL);
            if (value == this.isCurrentPrincipal && isLoaded)
                return;
            this.modificationBits |= 8388608UL;
            this.isCurrentPrincipal = value;
            if (isLoaded)
                return;
            this.ClearPartialReadFlag(8388608UL);
        }
    }

    public ulong SubfoldersCount
    {
        get
        {
            this.VerifyPartialRead(16777216UL);
            return this.subfoldersCount;
        }
        set
        {
            this.OnBeforeSetterInvoked();
            var isLoaded = this.IsPropertyLoaded(16777216UL);
            if (value == this.subfoldersCount && isLoaded)
                return;
            this.modificationBits |= 16777216UL;
            this.subfoldersCount = value;
            if (isLoaded)
                return;
            this.ClearPartialReadFlag(16777216UL);
        }
    }
}
