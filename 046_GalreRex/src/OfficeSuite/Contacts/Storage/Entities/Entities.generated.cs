namespace OfficeSuite.Contacts.Storage.Entities;
using System.Collections.Generic;
using OfficeSuite.Organizer.Data;

/// <summary>
/// Picture attached to a contact. Each tracked property owns one power-of-two bit, from 2
/// (ContactId) to 16 (IsEmbedded). The getter checks that bit before reading, and the setter ORs it
/// into modificationBits. The value 1 is never used by a property here, so a new property takes the
/// next free power, 32.
/// </summary>
public class ContactImage : DataItem, IHasContactId
{
    private ulong contactId;
    private string content;
    private string extension;
    private bool isEmbedded;

    /// <summary>
    /// Assigns the fields directly and bypasses the setters, so no modification bit is raised for
    /// these values. A caller that needs them recorded as changes must go through the properties
    /// instead.
    /// </summary>
    internal ContactImage(ulong contactId, string content, string extension, bool isEmbedded)
    {
        this.contactId = contactId;
        this.content = content;
        this.extension = extension;
        this.isEmbedded = isEmbedded;
    }

    public ContactImage() { }

    public ulong ContactId
    {
        get
        {
            // Reading goes through VerifyPartialRead with the same bit the setter uses. If the two
            // constants differ, a read checks one column while a write marks another.
            VerifyPartialRead((ulong)ContactImageColumn.ContactId);
            return contactId;
        }
        set
        {
            OnBeforeSetterInvoked();

            bool wasLoaded = IsPropertyLoaded((ulong)ContactImageColumn.ContactId);
            // The write counts as a change when the value differs, or when the property is not
            // marked as loaded yet. On a fresh instance, setting ContactId to 0 still raises bit 2
            // even though the field already holds 0.
            if(value != contactId || !wasLoaded)
            {
                modificationBits |= (ulong)ContactImageColumn.ContactId;
                contactId = value;

                // if the property was put to a non-loaded state before, we don't want to put
                // it in loaded state in order not to pollute the modification bits with default
                // values.
                if(!wasLoaded) ClearPartialReadFlag((ulong)ContactImageColumn.ContactId);
            }
        }
    }

    /// <summary>
    /// Gets or sets the content of the contact image. The field is nullable in the database schema.
    /// </summary>
    public string Content
    {
        get
        {
            VerifyPartialRead((ulong)ContactImageColumn.Content);
            return content;
        }
        set
        {
            OnBeforeSetterInvoked();

            bool wasLoaded = IsPropertyLoaded((ulong)ContactImageColumn.Content);
            // String != compares contents, so assigning an equal but separate string to a loaded
            // property raises no bit. Null equals only null here, so going from null to "" is a
            // change.
            if(value != content || !wasLoaded)
            {
                modificationBits |= (ulong)ContactImageColumn.Content;
                content = value;

                // if the property was put to a non-loaded state before, we don't want to put
                // it in loaded state in order not to pollute the modification bits with default
                // values.
                if(!wasLoaded) ClearPartialReadFlag((ulong)ContactImageColumn.Content);
            }
        }
    }

    /// <summary>
    /// Gets or sets the extension of the contact image. The field is nullable in the database schema.
    /// </summary>
    public string Extension
    {
        get
        {
            VerifyPartialRead((ulong)ContactImageColumn.Extension);
            return extension;
        }
        set
        {
            OnBeforeSetterInvoked();

            bool wasLoaded = IsPropertyLoaded((ulong)ContactImageColumn.Extension);
            if(value != extension || !wasLoaded)
            {
                modificationBits |= (ulong)ContactImageColumn.Extension;
                extension = value;

                // if the property was put to a non-loaded state before, we don't want to put
                // it in loaded state in order not to pollute the modification bits with default
                // values.
                if(!wasLoaded) ClearPartialReadFlag((ulong)ContactImageColumn.Extension);
            }
        }
    }

    /// <summary>
    /// Gets or sets whether the contact image is embedded in a VCard file, or it is a separate image file.
    /// </summary>
    public bool IsEmbedded
    {
        get
        {
            VerifyPartialRead((ulong)ContactImageColumn.IsEmbedded);
            return isEmbedded;
        }
        set
        {
            OnBeforeSetterInvoked();

            bool wasLoaded = IsPropertyLoaded((ulong)ContactImageColumn.IsEmbedded);
            // For a bool, only a real flip, or a first write while unloaded, marks bit 16.
            if(value != isEmbedded || !wasLoaded)
            {
                modificationBits |= (ulong)ContactImageColumn.IsEmbedded;
                isEmbedded = value;

                // if the property was put to a non-loaded state before, we don't want to put
                // it in loaded state in order not to pollute the modification bits with default
                // values.
                if(!wasLoaded) ClearPartialReadFlag((ulong)ContactImageColumn.IsEmbedded);
            }
        }
    }
}

/// <summary>
/// Messenger handle linked to a contact. Uses bits 2, 4, 8 and 16 in the same pattern as
/// ContactImage.
/// </summary>
public class ContactInstantMessenger : DataItem, IHasContactId
{
    private ulong contactId;
    private string displayName;
    private string uin;
    private string purpose;

    /// <summary>
    /// Fills the fields without touching modificationBits.
    /// </summary>
    internal ContactInstantMessenger(ulong contactId, string displayName, string uin, string purpose)
    {
        this.contactId = contactId;
        this.displayName = displayName;
        this.uin = uin;
        this.purpose = purpose;
    }

    public ContactInstantMessenger() { }

    public ulong ContactId
    {
        get
        {
            VerifyPartialRead((ulong)ContactInstantMessengerColumn.ContactId);
            return contactId;
        }
        set
        {
            OnBeforeSetterInvoked();

            bool wasLoaded = IsPropertyLoaded((ulong)ContactInstantMessengerColumn.ContactId);
            if(value != contactId || !wasLoaded)
            {
                modificationBits |= (ulong)ContactInstantMessengerColumn.ContactId;
                contactId = value;

                // if the property was put to a non-loaded state before, we don't want to put
                // it in loaded state in order not to pollute the modification bits with default
                // values.
                if(!wasLoaded) ClearPartialReadFlag((ulong)ContactInstantMessengerColumn.ContactId);
            }
        }
    }

    /// <summary>
    /// Bit 4. Any string, including null, is stored as given.
    /// </summary>
    public string DisplayName
    {
        get
        {
            VerifyPartialRead((ulong)ContactInstantMessengerColumn.DisplayName);
            return displayName;
        }
        set
        {
            OnBeforeSetterInvoked();

            bool wasLoaded = IsPropertyLoaded((ulong)ContactInstantMessengerColumn.DisplayName);
            if(value != displayName || !wasLoaded)
            {
                modificationBits |= (ulong)ContactInstantMessengerColumn.DisplayName;
                displayName = value;

                // if the property was put to a non-loaded state before, we don't want to put
                // it in loaded state in order not to pollute the modification bits with default
                // values.
                if(!wasLoaded) ClearPartialReadFlag((ulong)ContactInstantMessengerColumn.DisplayName);
            }
        }
    }

    /// <summary>
    /// Bit 8. The name Uin is kept as it stands.
    /// </summary>
    public string Uin
    {
        get
        {
            VerifyPartialRead((ulong)ContactInstantMessengerColumn.Uin);
            return uin;
        }
        set
        {
            OnBeforeSetterInvoked();

            bool wasLoaded = IsPropertyLoaded((ulong)ContactInstantMessengerColumn.Uin);
            if(value != uin || !wasLoaded)
            {
                modificationBits |= (ulong)ContactInstantMessengerColumn.Uin;
                uin = value;

                // if the property was put to a non-loaded state before, we don't want to put
                // it in loaded state in order not to pollute the modification bits with default
                // values.
                if(!wasLoaded) ClearPartialReadFlag((ulong)ContactInstantMessengerColumn.Uin);
            }
        }
    }

    /// <summary>
    /// Bit 16. The same name on ContactTelephone and ContactUrl maps to bit 8 there, so bits are
    /// only meaningful within one entity type.
    /// </summary>
    public string Purpose
    {
        get
        {
            VerifyPartialRead((ulong)ContactInstantMessengerColumn.Purpose);
            return purpose;
        }
        set
        {
            OnBeforeSetterInvoked();

            bool wasLoaded = IsPropertyLoaded((ulong)ContactInstantMessengerColumn.Purpose);
            if(value != purpose || !wasLoaded)
            {
                modificationBits |= (ulong)ContactInstantMessengerColumn.Purpose;
                purpose = value;

                // if the property was put to a non-loaded state before, we don't want to put
                // it in loaded state in order not to pollute the modification bits with default
                // values.
                if(!wasLoaded) ClearPartialReadFlag((ulong)ContactInstantMessengerColumn.Purpose);
            }
        }
    }
}

/// <summary>
/// Phone number linked to a contact. Uses bits 2, 4, 8 and 16.
/// </summary>
public class ContactTelephone : DataItem, IHasContactId
{
    private ulong contactId;
    private string telephone;
    private string purpose;
    private int preference;

    /// <summary>
    /// Fills the fields without touching modificationBits.
    /// </summary>
    internal ContactTelephone(ulong contactId, string telephone, string purpose, int preference)
    {
        this.contactId = contactId;
        this.telephone = telephone;
        this.purpose = purpose;
        this.preference = preference;
    }

    public ContactTelephone() { }

    public ulong ContactId
    {
        get
        {
            VerifyPartialRead((ulong)ContactTelephoneColumn.ContactId);
            return contactId;
        }
        set
        {
            OnBeforeSetterInvoked();

            bool wasLoaded = IsPropertyLoaded((ulong)ContactTelephoneColumn.ContactId);
            if(value != contactId || !wasLoaded)
            {
                modificationBits |= (ulong)ContactTelephoneColumn.ContactId;
                contactId = value;

                // if the property was put to a non-loaded state before, we don't want to put
                // it in loaded state in order not to pollute the modification bits with default
                // values.
                if(!wasLoaded) ClearPartialReadFlag((ulong)ContactTelephoneColumn.ContactId);
            }
        }
    }

    public string Telephone
    {
        get
        {
            VerifyPartialRead((ulong)ContactTelephoneColumn.Telephone);
            return telephone;
        }
        set
        {
            OnBeforeSetterInvoked();

            bool wasLoaded = IsPropertyLoaded((ulong)ContactTelephoneColumn.Telephone);
            if(value != telephone || !wasLoaded)
            {
                modificationBits |= (ulong)ContactTelephoneColumn.Telephone;
                telephone = value;

                // if the property was put to a non-loaded state before, we don't want to put
                // it in loaded state in order not to pollute the modification bits with default
                // values.
                if(!wasLoaded) ClearPartialReadFlag((ulong)ContactTelephoneColumn.Telephone);
            }
        }
    }

    public string Purpose
    {
        get
        {
            VerifyPartialRead((ulong)ContactTelephoneColumn.Purpose);
            return purpose;
        }
        set
        {
            OnBeforeSetterInvoked();

            bool wasLoaded = IsPropertyLoaded((ulong)ContactTelephoneColumn.Purpose);
            if(value != purpose || !wasLoaded)
            {
                modificationBits |= (ulong)ContactTelephoneColumn.Purpose;
                purpose = value;

                // if the property was put to a non-loaded state before, we don't want to put
                // it in loaded state in order not to pollute the modification bits with default
                // values.
                if(!wasLoaded) ClearPartialReadFlag((ulong)ContactTelephoneColumn.Purpose);
            }
        }
    }

    /// <summary>
    /// Bit 16. Any int is accepted, including zero and negatives, and no range is enforced here.
    /// </summary>
    public int Preference
    {
        get
        {
            VerifyPartialRead((ulong)ContactTelephoneColumn.Preference);
            return preference;
        }
        set
        {
            OnBeforeSetterInvoked();

            bool wasLoaded = IsPropertyLoaded((ulong)ContactTelephoneColumn.Preference);
            // Int comparison: writing the current value to a loaded property raises nothing.
            if(value != preference || !wasLoaded)
            {
                modificationBits |= (ulong)ContactTelephoneColumn.Preference;
                preference = value;

                // if the property was put to a non-loaded state before, we don't want to put
                // it in loaded state in order not to pollute the modification bits with default
                // values.
                if(!wasLoaded) ClearPartialReadFlag((ulong)ContactTelephoneColumn.Preference);
            }
        }
    }
}

/// <summary>
/// Web link linked to a contact. Only three tracked properties: bits 2, 4 and 8.
/// </summary>
public class ContactUrl : DataItem, IHasContactId
{
    private ulong contactId;
    private string url;
    private string purpose;

    /// <summary>
    /// Fills the fields without touching modificationBits.
    /// </summary>
    internal ContactUrl(ulong contactId, string url, string purpose)
    {
        this.contactId = contactId;
        this.url = url;
        this.purpose = purpose;
    }

    public ContactUrl() { }

    public ulong ContactId
    {
        get
        {
            VerifyPartialRead((ulong)ContactUrlColumn.ContactId);
            return contactId;
        }
        set
        {
            OnBeforeSetterInvoked();

            bool wasLoaded = IsPropertyLoaded((ulong)ContactUrlColumn.ContactId);
            if(value != contactId || !wasLoaded)
            {
                modificationBits |= (ulong)ContactUrlColumn.ContactId;
                contactId = value;

                // if the property was put to a non-loaded state before, we don't want to put
                // it in loaded state in order not to pollute the modification bits with default
                // values.
                if(!wasLoaded) ClearPartialReadFlag((ulong)ContactUrlColumn.ContactId);
            }
        }
    }

    public string Url
    {
        get
        {
            VerifyPartialRead((ulong)ContactUrlColumn.Url);
            return url;
        }
        set
        {
            OnBeforeSetterInvoked();

            bool wasLoaded = IsPropertyLoaded((ulong)ContactUrlColumn.Url);
            if(value != url || !wasLoaded)
            {
                modificationBits |= (ulong)ContactUrlColumn.Url;
                url = value;

                // if the property was put to a non-loaded state before, we don't want to put
                // it in loaded state in order not to pollute the modification bits with default
                // values.
                if(!wasLoaded) ClearPartialReadFlag((ulong)ContactUrlColumn.Url);
            }
        }
    }

    public string Purpose
    {
        get
        {
            VerifyPartialRead((ulong)ContactUrlColumn.Purpose);
            return purpose;
        }
        set
        {
            OnBeforeSetterInvoked();

            bool wasLoaded = IsPropertyLoaded((ulong)ContactUrlColumn.Purpose);
            if(value != purpose || !wasLoaded)
            {
                modificationBits |= (ulong)ContactUrlColumn.Purpose;
                purpose = value;

                // if the property was put to a non-loaded state before, we don't want to put
                // it in loaded state in order not to pollute the modification bits with default
                // values.
                if(!wasLoaded) ClearPartialReadFlag((ulong)ContactUrlColumn.Purpose);
            }
        }
    }
}

/// <summary>
/// Represents a minimalistic implementation of <see cref="Contact"/> class. Contains only simple properties which are stored directly in the Contact table.
/// </summary>
public class ContactMinData : ContactAccountItem
{
    /// <summary>
    /// The plain auto-properties on this type have no load check and no change tracking.
    /// </summary>
    public string? FirstName { get; set; }
    public string? LastName { get; set; }
    public string? Email { get; set; }
    /// <summary>
    /// Only this assembly can assign the sync flag. Outside code can only read it.
    /// </summary>
    public OfficeSuite.Organizer.Common.Enums.SyncFlag SyncFlag { get; internal set; }
}

/// <summary>
/// Implements IDataItem directly rather than deriving from DataItem, so none of its properties are
/// load-checked or change-tracked.
/// </summary>
public class EmailContact : IDataItem, OfficeSuite.Organizer.Common.Interfaces.IHasUid
{
    public ulong Id { get; set; }
    public string? DisplayName { get; set; }
    public ulong FolderId { get; set; }
    public OfficeSuite.Organizer.Common.Enums.SyncFlag SyncFlag { get; set; }

}

/// <summary>
/// Address-book folder with 17 tracked properties on bits 2 up to 131072 (2^17). A new property
/// here must take 262144, and the ulong mask leaves room up to bit 2^63.
/// </summary>
public class Folder : DataItem, OfficeSuite.Organizer.Common.Interfaces.IFolder, OfficeSuite.Organizer.Common.Interfaces.IHasParentFolderId, OfficeSuite.Organizer.Common.Interfaces.IHasReadOnlyParentFolderId, OfficeSuite.Organizer.Common.Interfaces.IHasFolderFlags, OfficeSuite.Organizer.Common.Interfaces.IHasReadOnlyFolderFlags, OfficeSuite.Organizer.Common.Interfaces.IHasReadOnlyRemoteId, OfficeSuite.Organizer.Common.Interfaces.IHasSubfoldersCount, OfficeSuite.Organizer.Common.Interfaces.IHasReadOnlySubfoldersCount, OfficeSuite.Organizer.Common.Interfaces.IHasRemoteId, OfficeSuite.Organizer.Common.Interfaces.IHasRemoteVersionId, OfficeSuite.Organizer.Common.Interfaces.IHasUid, OfficeSuite.Organizer.Common.Interfaces.IHasLocal, OfficeSuite.Organizer.Common.Interfaces.IHasIsRoot
{
    private ulong? userPrincipalId;
    private OfficeSuite.Storage.Enums.SyncStatus syncStatus;
    private ulong? parentFolderId;
    private bool isReadOnly;
    private bool? isChecked;
    private bool isExpanded;
    private bool local;
    private string remoteId;
    private string remoteVersionId;
    private string cardVersion;
    private string name;
    private GalreRex.Dav.Domain.Enums.ResourceTypes resourceTypes;
    private OfficeSuite.Organizer.Common.Enums.FolderFlags folderFlags;
    private string resourceClass;
    private string supportedReportSet;
    private GalreRex.Dav.Domain.Enums.UserPrivileges userPrivileges;
    private ulong subfoldersCount;


    /// <summary>
    /// Gets whether the current <see cref="Folder"/> instance has subfolders.
    /// </summary>
    public bool HasSubfolders => SubfoldersCount != 0;

    /// <summary>
    /// A folder with no parent id counts as root. This reads ParentFolderId through its getter, so
    /// bit 8 must be loaded.
    /// </summary>
    public bool IsRoot => !ParentFolderId.HasValue;


    /// <summary>
    /// Read-modify-write through the property: the getter checks bit 8192, and the setter raises it
    /// only if the OR adds a flag not already present (or the property was unloaded). Setting flags
    /// that are all already on changes nothing.
    /// </summary>
    public void SetFolderFlags(OfficeSuite.Organizer.Common.Enums.FolderFlags ops)
    {
        FolderFlags |= ops;
    }

    /// <summary>
    /// Clears exactly the given flags with AND NOT. Clearing flags that are not set leaves a loaded
    /// property unmodified.
    /// </summary>
    public void ClearFolderFlags(OfficeSuite.Organizer.Common.Enums.FolderFlags ops)
    {
        FolderFlags &= ~ops;
    }

    /// <summary>
    /// Fills all 17 fields directly, so a folder built this way starts with no modification bits
    /// from these values.
    /// </summary>
    internal Folder(ulong? userPrincipalId, OfficeSuite.Storage.Enums.SyncStatus syncStatus, ulong? parentFolderId, bool isReadOnly, bool? isChecked, bool isExpanded, bool local, string remoteId, string remoteVersionId, string cardVersion, string name, GalreRex.Dav.Domain.Enums.ResourceTypes resourceTypes, OfficeSuite.Organizer.Common.Enums.FolderFlags folderFlags, string resourceClass, string supportedReportSet, GalreRex.Dav.Domain.Enums.UserPrivileges userPrivileges, ulong subfoldersCount)
    {
        this.userPrincipalId = userPrincipalId;
        this.syncStatus = syncStatus;
        this.parentFolderId = parentFolderId;
        this.isReadOnly = isReadOnly;
        this.isChecked = isChecked;
        this.isExpanded = isExpanded;
        this.local = local;
        this.remoteId = remoteId;
        this.remoteVersionId = remoteVersionId;
        this.cardVersion = cardVersion;
        this.name = name;
        this.resourceTypes = resourceTypes;
        this.folderFlags = folderFlags;
        this.resourceClass = resourceClass;
        this.supportedReportSet = supportedReportSet;
        this.userPrivileges = userPrivileges;
        this.subfoldersCount = subfoldersCount;
    }

    public Folder() { }

    public ulong? UserPrincipalId
    {
        get
        {
            VerifyPartialRead((ulong)FolderColumn.UserPrincipalId);
            return userPrincipalId;
        }
        set
        {
            OnBeforeSetterInvoked();

            bool wasLoaded = IsPropertyLoaded((ulong)FolderColumn.UserPrincipalId);
            // Nullable comparison: null to null is no change, and null to 0 is a change.
            if(value != userPrincipalId || !wasLoaded)
            {
                modificationBits |= (ulong)FolderColumn.UserPrincipalId;
                userPrincipalId = value;

                // if the property was put to a non-loaded state before, we don't want to put
                // it in loaded state in order not to pollute the modification bits with default
                // values.
                if(!wasLoaded) ClearPartialReadFlag((ulong)FolderColumn.UserPrincipalId);
            }
        }
    }

    public OfficeSuite.Storage.Enums.SyncStatus SyncStatus
    {
        get
        {
            VerifyPartialRead((ulong)FolderColumn.SyncStatus);
            return syncStatus;
        }
        set
        {
            OnBeforeSetterInvoked();

            bool wasLoaded = IsPropertyLoaded((ulong)FolderColumn.SyncStatus);
            if(value != syncStatus || !wasLoaded)
            {
                modificationBits |= (ulong)FolderColumn.SyncStatus;
                syncStatus = value;

                // if the property was put to a non-loaded state before, we don't want to put
                // it in loaded state in order not to pollute the modification bits with default
                // values.
                if(!wasLoaded) ClearPartialReadFlag((ulong)FolderColumn.SyncStatus);
            }
        }
    }

    public ulong? ParentFolderId
    {
        get
        {
            VerifyPartialRead((ulong)FolderColumn.ParentFolderId);
            return parentFolderId;
        }
        set
        {
            OnBeforeSetterInvoked();

            bool wasLoaded = IsPropertyLoaded((ulong)FolderColumn.ParentFolderId);
            if(value != parentFolderId || !wasLoaded)
            {
                modificationBits |= (ulong)FolderColumn.ParentFolderId;
                parentFolderId = value;

                // if the property was put to a non-loaded state before, we don't want to put
                // it in loaded state in order not to pollute the modification bits with default
                // values.
                if(!wasLoaded) ClearPartialReadFlag((ulong)FolderColumn.ParentFolderId);
            }
        }
    }

    /// <summary>
    /// The setter is internal, so only this assembly can record a change of the read-only state.
    /// </summary>
    public bool IsReadOnly
    {
        get
        {
            VerifyPartialRead((ulong)FolderColumn.IsReadOnly);
            return isReadOnly;
        }
        internal set
        {
            OnBeforeSetterInvoked();

            bool wasLoaded = IsPropertyLoaded((ulong)FolderColumn.IsReadOnly);
            if(value != isReadOnly || !wasLoaded)
            {
                modificationBits |= (ulong)FolderColumn.IsReadOnly;
                isReadOnly = value;

                // if the property was put to a non-loaded state before, we don't want to put
                // it in loaded state in order not to pollute the modification bits with default
                // values.
                if(!wasLoaded) ClearPartialReadFlag((ulong)FolderColumn.IsReadOnly);
            }
        }
    }

    /// <summary>
    /// A tri-state value. A move between null and false counts as a change, because lifted !=
    /// treats them as different.
    /// </summary>
    public bool? IsChecked
    {
        get
        {
            VerifyPartialRead((ulong)FolderColumn.IsChecked);
            return isChecked;
        }
        set
        {
            OnBeforeSetterInvoked();

            bool wasLoaded = IsPropertyLoaded((ulong)FolderColumn.IsChecked);
            if(value != isChecked || !wasLoaded)
            {
                modificationBits |= (ulong)FolderColumn.IsChecked;
                isChecked = value;

                // if the property was put to a non-loaded state before, we don't want to put
                // it in loaded state in order not to pollute the modification bits with default
                // values.
                if(!wasLoaded) ClearPartialReadFlag((ulong)FolderColumn.IsChecked);
            }
        }
    }

    public bool IsExpanded
    {
        get
        {
            VerifyPartialRead((ulong)FolderColumn.IsExpanded);
            return isExpanded;
        }
        set
        {
            OnBeforeSetterInvoked();

            bool wasLoaded = IsPropertyLoaded((ulong)FolderColumn.IsExpanded);
            if(value != isExpanded || !wasLoaded)
            {
                modificationBits |= (ulong)FolderColumn.IsExpanded;
                isExpanded = value;

                // if the property was put to a non-loaded state before, we don't want to put
                // it in loaded state in order not to pollute the modification bits with default
                // values.
                if(!wasLoaded) ClearPartialReadFlag((ulong)FolderColumn.IsExpanded);
            }
        }
    }

    /// <summary>
    /// Gets or sets whether the folder is local or not.
    /// </summary>
    public bool Local
    {
        get
        {
            VerifyPartialRead((ulong)FolderColumn.Local);
            return local;
        }
        set
        {
            OnBeforeSetterInvoked();

            bool wasLoaded = IsPropertyLoaded((ulong)FolderColumn.Local);
            if(value != local || !wasLoaded)
            {
                modificationBits |= (ulong)FolderColumn.Local;
                local = value;

                // if the property was put to a non-loaded state before, we don't want to put
                // it in loaded state in order not to pollute the modification bits with default
                // values.
                if(!wasLoaded) ClearPartialReadFlag((ulong)FolderColumn.Local);
            }
        }
    }

    public string RemoteId
    {
        get
        {
            VerifyPartialRead((ulong)FolderColumn.RemoteId);
            return remoteId;
        }
        set
        {
            OnBeforeSetterInvoked();

            bool wasLoaded = IsPropertyLoaded((ulong)FolderColumn.RemoteId);
            if(value != remoteId || !wasLoaded)
            {
                modificationBits |= (ulong)FolderColumn.RemoteId;
                remoteId = value;

                // if the property was put to a non-loaded state before, we don't want to put
                // it in loaded state in order not to pollute the modification bits with default
                // values.
                if(!wasLoaded) ClearPartialReadFlag((ulong)FolderColumn.RemoteId);
            }
        }
    }

    public string RemoteVersionId
    {
        get
        {
            VerifyPartialRead((ulong)FolderColumn.RemoteVersionId);
            return remoteVersionId;
        }
        set
        {
            OnBeforeSetterInvoked();

            bool wasLoaded = IsPropertyLoaded((ulong)FolderColumn.RemoteVersionId);
            if(value != remoteVersionId || !wasLoaded)
            {
                modificationBits |= (ulong)FolderColumn.RemoteVersionId;
                remoteVersionId = value;

                // if the property was put to a non-loaded state before, we don't want to put
                // it in loaded state in order not to pollute the modification bits with default
                // values.
                if(!wasLoaded) ClearPartialReadFlag((ulong)FolderColumn.RemoteVersionId);
            }
        }
    }

    public string CardVersion
    {
        get
        {
            VerifyPartialRead((ulong)FolderColumn.CardVersion);
            return cardVersion;
        }
        set
        {
            OnBeforeSetterInvoked();

            bool wasLoaded = IsPropertyLoaded((ulong)FolderColumn.CardVersion);
            if(value != cardVersion || !wasLoaded)
            {
                modificationBits |= (ulong)FolderColumn.CardVersion;
                cardVersion = value;

                // if the property was put to a non-loaded state before, we don't want to put
                // it in loaded state in order not to pollute the modification bits with default
                // values.
                if(!wasLoaded) ClearPartialReadFlag((ulong)FolderColumn.CardVersion);
            }
        }
    }

    public string Name
    {
        get
        {
            VerifyPartialRead((ulong)FolderColumn.Name);
            return name;
        }
        set
        {
            OnBeforeSetterInvoked();

            bool wasLoaded = IsPropertyLoaded((ulong)FolderColumn.Name);
            if(value != name || !wasLoaded)
            {
                modificationBits |= (ulong)FolderColumn.Name;
                name = value;

                // if the property was put to a non-loaded state before, we don't want to put
                // it in loaded state in order not to pollute the modification bits with default
                // values.
                if(!wasLoaded) ClearPartialReadFlag((ulong)FolderColumn.Name);
            }
        }
    }

    /// <summary>
    /// Enum values compare by their underlying number, so assigning a combined value equal to the
    /// current one raises no bit.
    /// </summary>
    public GalreRex.Dav.Domain.Enums.ResourceTypes ResourceTypes
    {
        get
        {
            VerifyPartialRead((ulong)FolderColumn.ResourceTypes);
            return resourceTypes;
        }
        set
        {
            OnBeforeSetterInvoked();

            bool wasLoaded = IsPropertyLoaded((ulong)FolderColumn.ResourceTypes);
            if(value != resourceTypes || !wasLoaded)
            {
                modificationBits |= (ulong)FolderColumn.ResourceTypes;
                resourceTypes = value;

                // if the property was put to a non-loaded state before, we don't want to put
                // it in loaded state in order not to pollute the modification bits with default
                // values.
                if(!wasLoaded) ClearPartialReadFlag((ulong)FolderColumn.ResourceTypes);
            }
        }
    }

    /// <summary>
    /// SetFolderFlags and ClearFolderFlags both route through this setter, so they share its change
    /// rule.
    /// </summary>
    public OfficeSuite.Organizer.Common.Enums.FolderFlags FolderFlags
    {
        get
        {
            VerifyPartialRead((ulong)FolderColumn.FolderFlags);
            return folderFlags;
        }
        set
        {
            OnBeforeSetterInvoked();

            bool wasLoaded = IsPropertyLoaded((ulong)FolderColumn.FolderFlags);
            if(value != folderFlags || !wasLoaded)
            {
                modificationBits |= (ulong)FolderColumn.FolderFlags;
                folderFlags = value;

                // if the property was put to a non-loaded state before, we don't want to put
                // it in loaded state in order not to pollute the modification bits with default
                // values.
                if(!wasLoaded) ClearPartialReadFlag((ulong)FolderColumn.FolderFlags);
            }
        }
    }

    public string ResourceClass
    {
        get
        {
            VerifyPartialRead((ulong)FolderColumn.ResourceClass);
            return resourceClass;
        }
        set
        {
            OnBeforeSetterInvoked();

            bool wasLoaded = IsPropertyLoaded((ulong)FolderColumn.ResourceClass);
            if(value != resourceClass || !wasLoaded)
            {
                modificationBits |= (ulong)FolderColumn.ResourceClass;
                resourceClass = value;

                // if the property was put to a non-loaded state before, we don't want to put
                // it in loaded state in order not to pollute the modification bits with default
                // values.
                if(!wasLoaded) ClearPartialReadFlag((ulong)FolderColumn.ResourceClass);
            }
        }
    }

    public string SupportedReportSet
    {
        get
        {
            VerifyPartialRead((ulong)FolderColumn.SupportedReportSet);
            return supportedReportSet;
        }
        set
        {
            OnBeforeSetterInvoked();

            bool wasLoaded = IsPropertyLoaded((ulong)FolderColumn.SupportedReportSet);
            if(value != supportedReportSet || !wasLoaded)
            {
                modificationBits |= (ulong)FolderColumn.SupportedReportSet;
                supportedReportSet = value;

                // if the property was put to a non-loaded state before, we don't want to put
                // it in loaded state in order not to pollute the modification bits with default
                // values.
                if(!wasLoaded) ClearPartialReadFlag((ulong)FolderColumn.SupportedReportSet);
            }
        }
    }

    public GalreRex.Dav.Domain.Enums.UserPrivileges UserPrivileges
    {
        get
        {
            VerifyPartialRead((ulong)FolderColumn.UserPrivileges);
            return userPrivileges;
        }
        set
        {
            OnBeforeSetterInvoked();

            bool wasLoaded = IsPropertyLoaded((ulong)FolderColumn.UserPrivileges);
            if(value != userPrivileges || !wasLoaded)
            {
                modificationBits |= (ulong)FolderColumn.UserPrivileges;
                userPrivileges = value;

                // if the property was put to a non-loaded state before, we don't want to put
                // it in loaded state in order not to pollute the modification bits with default
                // values.
                if(!wasLoaded) ClearPartialReadFlag((ulong)FolderColumn.UserPrivileges);
            }
        }
    }

    /// <summary>
    /// HasSubfolders reads this value. Any nonzero count means subfolders exist.
    /// </summary>
    public ulong SubfoldersCount
    {
        get
        {
            VerifyPartialRead((ulong)FolderColumn.SubfoldersCount);
            return subfoldersCount;
        }
        set
        {
            OnBeforeSetterInvoked();

            bool wasLoaded = IsPropertyLoaded((ulong)FolderColumn.SubfoldersCount);
            if(value != subfoldersCount || !wasLoaded)
            {
                modificationBits |= (ulong)FolderColumn.SubfoldersCount;
                subfoldersCount = value;

                // if the property was put to a non-loaded state before, we don't want to put
                // it in loaded state in order not to pollute the modification bits with default
                // values.
                if(!wasLoaded) ClearPartialReadFlag((ulong)FolderColumn.SubfoldersCount);
            }
        }
    }
}

/// <summary>
/// Contact group inside a folder. Uses bits 2 (FolderId), 4 (Name) and 8 (Notes). Members live in
/// GroupContacts, which carries no bit of its own.
/// </summary>
public class Group : DataItem
{
    private string name;
    private ulong folderId;
    private string notes;

    public ICollection<GroupContact> GroupContacts { get; internal set; }

    /// <summary>
    /// The public constructor always starts with an empty member collection, so GroupContacts is
    /// non-null on new groups.
    /// </summary>
    public Group()
    {
        GroupContacts = new DataItemCollection<GroupContact>();
    }

    /// <summary>
    /// Unlike the other internal constructors, this one assigns through the setters. FolderId, Name
    /// and Notes therefore pass through OnBeforeSetterInvoked and the modification bit logic. Name
    /// is also normalised from null to empty here.
    /// </summary>
    internal Group(ulong folderId, string name, string notes, LazyDataItemCollection<GroupContact> groupContacts)
    {
        FolderId = folderId;
        Name = name;
        Notes = notes;
        GroupContacts = groupContacts;
    }

    public string Name
    {
        get
        {
            VerifyPartialRead((ulong)GroupColumn.Name);
            return name;
        }
        set
        {
            OnBeforeSetterInvoked();

            bool wasLoaded = IsPropertyLoaded((ulong)GroupColumn.Name);
            // Null is stored as an empty string, so Name never holds null after a write. Setting
            // null on a loaded group whose name is already "" raises no bit.
            string newValue = value ?? string.Empty;
            if(newValue != name || !wasLoaded)
            {
                modificationBits |= (ulong)GroupColumn.Name;
                name = newValue;

                // if the property was put to a non-loaded state before, we don't want to put
                // it in loaded state in order not to pollute the modification bits with default
                // values.
                if(!wasLoaded) ClearPartialReadFlag((ulong)GroupColumn.Name);
            }
        }
    }


    /// <summary>
    /// Assigns the fields directly, so a null name passed here is kept as null and no bits are
    /// raised.
    /// </summary>
    internal Group(ulong folderId, string name, string notes)
    {
        this.folderId = folderId;
        this.name = name;
        this.notes = notes;
    }

    public ulong FolderId
    {
        get
        {
            VerifyPartialRead((ulong)GroupColumn.FolderId);
            return folderId;
        }
        set
        {
            OnBeforeSetterInvoked();

            bool wasLoaded = IsPropertyLoaded((ulong)GroupColumn.FolderId);
            if(value != folderId || !wasLoaded)
            {
                modificationBits |= (ulong)GroupColumn.FolderId;
                folderId = value;

                // if the property was put to a non-loaded state before, we don't want to put
                // it in loaded state in order not to pollute the modification bits with default
                // values.
                if(!wasLoaded) ClearPartialReadFlag((ulong)GroupColumn.FolderId);
            }
        }
    }

    public string Notes
    {
        get
        {
            VerifyPartialRead((ulong)GroupColumn.Notes);
            return notes;
        }
        set
        {
            OnBeforeSetterInvoked();

            bool wasLoaded = IsPropertyLoaded((ulong)GroupColumn.Notes);
            // Unlike Name, Notes keeps null as given.
            if(value != notes || !wasLoaded)
            {
                modificationBits |= (ulong)GroupColumn.Notes;
                notes = value;

                // if the property was put to a non-loaded state before, we don't want to put
                // it in loaded state in order not to pollute the modification bits with default
                // values.
                if(!wasLoaded) ClearPartialReadFlag((ulong)GroupColumn.Notes);
            }
        }
    }
}

/// <summary>
/// Group membership row. It keeps a copy of the contact's email, display name, organization and
/// title next to the optional ContactId, on bits 2 to 128.
/// </summary>
public class GroupContact : DataItem, IHasGroupId
{
    /// <summary>
    /// Contact goes straight to contactTableRef. It has no partial-read check and raises no
    /// modification bit, and assigning it does not change ContactId.
    /// </summary>
    public Contact Contact
    {
        get => contactTableRef.Value!;
        set => contactTableRef.Value = value;
    }

    public TableReference<Contact> contactTableRef = new TableReference<Contact>(null!);

    private ulong groupId;
    private ulong? contactId;
    private int? contactAccountId;
    private string contactEmail;
    private string contactDisplayName;
    private string contactOrganization;
    private string contactTitle;

    /// <summary>
    /// Fills the fields directly without raising modification bits.
    /// </summary>
    internal GroupContact(ulong groupId, ulong? contactId, int? contactAccountId, string contactEmail, string contactDisplayName, string contactOrganization, string contactTitle)
    {
        this.groupId = groupId;
        this.contactId = contactId;
        this.contactAccountId = contactAccountId;
        this.contactEmail = contactEmail;
        this.contactDisplayName = contactDisplayName;
        this.contactOrganization = contactOrganization;
        this.contactTitle = contactTitle;
    }

    public GroupContact() { }

    public ulong GroupId
    {
        get
        {
            VerifyPartialRead((ulong)GroupContactColumn.GroupId);
            return groupId;
        }
        set
        {
            OnBeforeSetterInvoked();

            bool wasLoaded = IsPropertyLoaded((ulong)GroupContactColumn.GroupId);
            if(value != groupId || !wasLoaded)
            {
                modificationBits |= (ulong)GroupContactColumn.GroupId;
                groupId = value;

                // if the property was put to a non-loaded state before, we don't want to put
                // it in loaded state in order not to pollute the modification bits with default
                // values.
                if(!wasLoaded) ClearPartialReadFlag((ulong)GroupContactColumn.GroupId);
            }
        }
    }

    /// <summary>
    /// Nullable, so a membership can exist with only the copied email and name fields and no linked
    /// contact id.
    /// </summary>
    public ulong? ContactId
    {
        get
        {
            VerifyPartialRead((ulong)GroupContactColumn.ContactId);
            return contactId;
        }
        set
        {
            OnBeforeSetterInvoked();

            bool wasLoaded = IsPropertyLoaded((ulong)GroupContactColumn.ContactId);
            if(value != contactId || !wasLoaded)
            {
                modificationBits |= (ulong)GroupContactColumn.ContactId;
                contactId = value;

                // if the property was put to a non-loaded state before, we don't want to put
                // it in loaded state in order not to pollute the modification bits with default
                // values.
                if(!wasLoaded) ClearPartialReadFlag((ulong)GroupContactColumn.ContactId);
            }
        }
    }

    /// <summary>
    /// Nullable int. It is compared with lifted !=, so null and 0 are different values.
    /// </summary>
    public int? ContactAccountId
    {
        get
        {
            VerifyPartialRead((ulong)GroupContactColumn.ContactAccountId);
            return contactAccountId;
        }
        set
        {
            OnBeforeSetterInvoked();

            bool wasLoaded = IsPropertyLoaded((ulong)GroupContactColumn.ContactAccountId);
            if(value != contactAccountId || !wasLoaded)
            {
                modificationBits |= (ulong)GroupContactColumn.ContactAccountId;
                contactAccountId = value;

                // if the property was put to a non-loaded state before, we don't want to put
                // it in loaded state in order not to pollute the modification bits with default
                // values.
                if(!wasLoaded) ClearPartialReadFlag((ulong)GroupContactColumn.ContactAccountId);
            }
        }
    }

    public string ContactEmail
    {
        get
        {
            VerifyPartialRead((ulong)GroupContactColumn.ContactEmail);
            return contactEmail;
        }
        set
        {
            OnBeforeSetterInvoked();

            bool wasLoaded = IsPropertyLoaded((ulong)GroupContactColumn.ContactEmail);
            if(value != contactEmail || !wasLoaded)
            {
                modificationBits |= (ulong)GroupContactColumn.ContactEmail;
                contactEmail = value;

                // if the property was put to a non-loaded state before, we don't want to put
                // it in loaded state in order not to pollute the modification bits with default
                // values.
                if(!wasLoaded) ClearPartialReadFlag((ulong)GroupContactColumn.ContactEmail);
            }
        }
    }

    public string ContactDisplayName
    {
        get
        {
            VerifyPartialRead((ulong)GroupContactColumn.ContactDisplayName);
            return contactDisplayName;
        }
        set
        {
            OnBeforeSetterInvoked();

            bool wasLoaded = IsPropertyLoaded((ulong)GroupContactColumn.ContactDisplayName);
            if(value != contactDisplayName || !wasLoaded)
            {
                modificationBits |= (ulong)GroupContactColumn.ContactDisplayName;
                contactDisplayName = value;

                // if the property was put to a non-loaded state before, we don't want to put
                // it in loaded state in order not to pollute the modification bits with default
                // values.
                if(!wasLoaded) ClearPartialReadFlag((ulong)GroupContactColumn.ContactDisplayName);
            }
        }
    }

    public string ContactOrganization
    {
        get
        {
            VerifyPartialRead((ulong)GroupContactColumn.ContactOrganization);
            return contactOrganization;
        }
        set
        {
            OnBeforeSetterInvoked();

            bool wasLoaded = IsPropertyLoaded((ulong)GroupContactColumn.ContactOrganization);
            if(value != contactOrganization || !wasLoaded)
            {
                modificationBits |= (ulong)GroupContactColumn.ContactOrganization;
                contactOrganization = value;

                // if the property was put to a non-loaded state before, we don't want to put
                // it in loaded state in order not to pollute the modification bits with default
                // values.
                if(!wasLoaded) ClearPartialReadFlag((ulong)GroupContactColumn.ContactOrganization);
            }
        }
    }

    public string ContactTitle
    {
        get
        {
            VerifyPartialRead((ulong)GroupContactColumn.ContactTitle);
            return contactTitle;
        }
        set
        {
            OnBeforeSetterInvoked();

            bool wasLoaded = IsPropertyLoaded((ulong)GroupContactColumn.ContactTitle);
            if(value != contactTitle || !wasLoaded)
            {
                modificationBits |= (ulong)GroupContactColumn.ContactTitle;
                contactTitle = value;

                // if the property was put to a non-loaded state before, we don't want to put
                // it in loaded state in order not to pollute the modification bits with default
                // values.
                if(!wasLoaded) ClearPartialReadFlag((ulong)GroupContactColumn.ContactTitle);
            }
        }
    }
}

/// <summary>
/// Represents a minimalistic implementation of <see cref="Group"/> class.
/// </summary>
public class GroupMinData : ContactAccountItem
{
    /// <summary>
    /// Auto-property with no load check or change tracking.
    /// </summary>
    public ulong ContactsCount { get; set; }
}

/// <summary>
/// Queued pending operation keyed by entity id and item type, with a string key and value. Uses
/// bits 2 to 16.
/// </summary>
public class OperationQueueItem : DataItem
{
    private ulong entityId;
    private OperationQueueItemType itemType;
    private string key;
    private string value;

    /// <summary>
    /// Fills the fields directly. The parameter named value is assigned to the field of the same
    /// name via this.
    /// </summary>
    internal OperationQueueItem(ulong entityId, OperationQueueItemType itemType, string key, string value)
    {
        this.entityId = entityId;
        this.itemType = itemType;
        this.key = key;
        this.value = value;
    }

    public OperationQueueItem() { }

    public ulong EntityId
    {
        get
        {
            VerifyPartialRead((ulong)OperationQueueItemColumn.EntityId);
            return entityId;
        }
        set
        {
            OnBeforeSetterInvoked();

            bool wasLoaded = IsPropertyLoaded((ulong)OperationQueueItemColumn.EntityId);
            if(value != entityId || !wasLoaded)
            {
                modificationBits |= (ulong)OperationQueueItemColumn.EntityId;
                entityId = value;

                // if the property was put to a non-loaded state before, we don't want to put
                // it in loaded state in order not to pollute the modification bits with default
                // values.
                if(!wasLoaded) ClearPartialReadFlag((ulong)OperationQueueItemColumn.EntityId);
            }
        }
    }

    public OperationQueueItemType ItemType
    {
        get
        {
            VerifyPartialRead((ulong)OperationQueueItemColumn.ItemType);
            return itemType;
        }
        set
        {
            OnBeforeSetterInvoked();

            bool wasLoaded = IsPropertyLoaded((ulong)OperationQueueItemColumn.ItemType);
            if(value != itemType || !wasLoaded)
            {
                modificationBits |= (ulong)OperationQueueItemColumn.ItemType;
                itemType = value;

                // if the property was put to a non-loaded state before, we don't want to put
                // it in loaded state in order not to pollute the modification bits with default
                // values.
                if(!wasLoaded) ClearPartialReadFlag((ulong)OperationQueueItemColumn.ItemType);
            }
        }
    }

    public string Key
    {
        get
        {
            VerifyPartialRead((ulong)OperationQueueItemColumn.Key);
            return key;
        }
        set
        {
            OnBeforeSetterInvoked();

            bool wasLoaded = IsPropertyLoaded((ulong)OperationQueueItemColumn.Key);
            if(value != key || !wasLoaded)
            {
                modificationBits |= (ulong)OperationQueueItemColumn.Key;
                key = value;

                // if the property was put to a non-loaded state before, we don't want to put
                // it in loaded state in order not to pollute the modification bits with default
                // values.
                if(!wasLoaded) ClearPartialReadFlag((ulong)OperationQueueItemColumn.Key);
            }
        }
    }

    public string Value
    {
        get
        {
            VerifyPartialRead((ulong)OperationQueueItemColumn.Value);
            // Here value means the field, because a getter has no implicit parameter.
            return value;
        }
        set
        {
            OnBeforeSetterInvoked();

            bool wasLoaded = IsPropertyLoaded((ulong)OperationQueueItemColumn.Value);
            // Inside the setter, value is the incoming argument, so the field must be written as
            // this.value. Dropping the qualifier would compare and assign the argument with
            // itself.
            if(value != this.value || !wasLoaded)
            {
                modificationBits |= (ulong)OperationQueueItemColumn.Value;
                this.value = value;

                // if the property was put to a non-loaded state before, we don't want to put
                // it in loaded state in order not to pollute the modification bits with default
                // values.
                if(!wasLoaded) ClearPartialReadFlag((ulong)OperationQueueItemColumn.Value);
            }
        }
    }
}

/// <summary>
/// User principal record. All three properties are init-only, so they can change only during
/// construction or an object initializer. They still raise modification bits 2, 4 and 8 when set
/// there.
/// </summary>
public class UserPrincipal : DataItem
{
    private string principal;
    private string principalRoot;
    private bool isCurrentPrincipal;

    /// <summary>
    /// Fills the fields directly, so none of the three init bits are raised.
    /// </summary>
    internal UserPrincipal(string principal, string principalRoot, bool isCurrentPrincipal)
    {
        this.principal = principal;
        this.principalRoot = principalRoot;
        this.isCurrentPrincipal = isCurrentPrincipal;
    }

    public UserPrincipal() { }

    public string Principal
    {
        get
        {
            VerifyPartialRead((ulong)UserPrincipalColumn.Principal);
            return principal;
        }

        // The init accessor runs the same change tracking as a normal setter. A value supplied in
        // an object initializer is recorded even if it equals the default.
        init
        {
            OnBeforeSetterInvoked();

            bool wasLoaded = IsPropertyLoaded((ulong)UserPrincipalColumn.Principal);
            if(value != principal || !wasLoaded)
            {
                modificationBits |= (ulong)UserPrincipalColumn.Principal;
                principal = value;

                // if the property was put to a non-loaded state before, we don't want to put
                // it in loaded state in order not to pollute the modification bits with default
                // values.
                if(!wasLoaded) ClearPartialReadFlag((ulong)UserPrincipalColumn.Principal);
            }
        }
    }

    public string PrincipalRoot
    {
        get
        {
            VerifyPartialRead((ulong)UserPrincipalColumn.PrincipalRoot);
            return principalRoot;
        }

        init
        {
            OnBeforeSetterInvoked();

            bool wasLoaded = IsPropertyLoaded((ulong)UserPrincipalColumn.PrincipalRoot);
            if(value != principalRoot || !wasLoaded)
            {
                modificationBits |= (ulong)UserPrincipalColumn.PrincipalRoot;
                principalRoot = value;

                // if the property was put to a non-loaded state before, we don't want to put
                // it in loaded state in order not to pollute the modification bits with default
                // values.
                if(!wasLoaded) ClearPartialReadFlag((ulong)UserPrincipalColumn.PrincipalRoot);
            }
        }
    }

    public bool IsCurrentPrincipal
    {
        get
        {
            VerifyPartialRead((ulong)UserPrincipalColumn.IsCurrentPrincipal);
            return isCurrentPrincipal;
        }

        init
        {
            OnBeforeSetterInvoked();

            bool wasLoaded = IsPropertyLoaded((ulong)UserPrincipalColumn.IsCurrentPrincipal);
            // Assigning false in an initializer still raises bit 8 on a fresh instance, because
            // the property is not yet loaded.
            if(value != isCurrentPrincipal || !wasLoaded)
            {
                modificationBits |= (ulong)UserPrincipalColumn.IsCurrentPrincipal;
                isCurrentPrincipal = value;

                // if the property was put to a non-loaded state before, we don't want to put
                // it in loaded state in order not to pollute the modification bits with default
                // values.
                if(!wasLoaded) ClearPartialReadFlag((ulong)UserPrincipalColumn.IsCurrentPrincipal);
            }
        }
    }
}
