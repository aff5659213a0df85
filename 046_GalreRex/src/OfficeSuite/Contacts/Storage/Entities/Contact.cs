/*
 * Holds one contact's scalar columns with per-column load and change tracking, together with its
 * child rows (emails, addresses, telephones, URLs, custom extensions, instant messengers) and
 * references to a card and an image. Every scalar getter first passes its ContactColumn mask to
 * VerifyPartialRead. Every setter calls OnBeforeSetterInvoked, then ORs the column's mask into the
 * inherited modificationBits when the value changes or the column was not loaded, and clears that
 * column's partial-read flag on the first write. The internal constructor fills fields directly
 * without marking anything modified, while the public one creates empty child collections.
 * ICacheItem.Clone returns a copy whose child rows are cloned one by one and whose card and image
 * references are new.
 */
namespace OfficeSuite.Contacts.Storage.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using OfficeSuite.Contacts.Common;
    using OfficeSuite.Contacts.VCardParser.Types;
    using OfficeSuite.Organizer.Common.Enums;
    using OfficeSuite.Organizer.Common.Interfaces;
    using OfficeSuite.Organizer.Data;
    using OfficeSuite.Organizer.Storage.Interfaces;

    /// <summary>
    /// Each column's ContactColumn value is cast to ulong and ORed into one 64-bit
    /// modificationBits, so a column's change can be told apart from another's only if their masks
    /// do not share bits; if two columns shared a bit, setting either would mark both.
    /// </summary>
    public class Contact : DataItem, ICacheItem, IPersonName, ISynchronizableEntity, IHasRemoteId, IHasReadOnlyRemoteId
    {
        /// <summary>
        /// The setters are the tracked path for these backing fields; writing a field directly, as
        /// the internal constructor does, leaves modificationBits unchanged.
        /// </summary>
        private ulong folderId;
        private string remoteId;
        private string componentIdentifier;
        private string remoteVersionId;
        private SyncFlag syncFlag;
        private ulong localVersion;
        private Kind type;
        /// <summary>
        /// Escaped with @ because class is a C# keyword; the Class property exposes it.
        /// </summary>
        private ClassificationType @class;
        private string prefix;
        private string firstName;
        private string middleName;
        private string lastName;
        private string suffix;
        private string displayName;
        private string nickName;
        /// <summary>
        /// Nullable, so a missing date is stored as null rather than as DateTime.MinValue.
        /// </summary>
        private DateTime? birthday;
        private Gender gender;
        private string fileAs;
        private string comment;
        private string description;
        private string organization;
        private string title;
        private DateTime? anniversary;
        private string department;
        private string timeZone;
        private string fbUrl;
        private string categories;

        /// <summary>
        /// Assigns every scalar column straight to its field, with no OnBeforeSetterInvoked call
        /// and no modification bit, so this call records no pending changes. It does not create the
        /// six child collections, so Emails and the others stay null until they are assigned
        /// through their internal setters; only the field initializers of the two table references
        /// run.
        /// </summary>
        internal Contact(ulong folderId, string remoteId, string componentIdentifier, string remoteVersionId, SyncFlag syncFlag, ulong localVersion, Kind type, ClassificationType @class, string prefix, string firstName, string middleName, string lastName, string suffix, string displayName, string nickName, DateTime? birthday, Gender gender, string fileAs, string comment, string description, string organization, string title, DateTime? anniversary, string department, string timeZone, string fbUrl, string categories)
        {
            this.folderId = folderId;
            this.remoteId = remoteId;
            this.componentIdentifier = componentIdentifier;
            this.remoteVersionId = remoteVersionId;
            this.syncFlag = syncFlag;
            this.localVersion = localVersion;
            this.type = type;
            this.@class = @class;
            this.prefix = prefix;
            this.firstName = firstName;
            this.middleName = middleName;
            this.lastName = lastName;
            this.suffix = suffix;
            this.displayName = displayName;
            this.nickName = nickName;
            this.birthday = birthday;
            this.gender = gender;
            this.fileAs = fileAs;
            this.comment = comment;
            this.description = description;
            this.organization = organization;
            this.title = title;
            this.anniversary = anniversary;
            this.department = department;
            this.timeZone = timeZone;
            this.fbUrl = fbUrl;
            this.categories = categories;
        }

        /// <summary>
        /// The child collections have internal setters with no tracking, so replacing a whole
        /// collection sets no bit in the contact's modificationBits.
        /// </summary>
        public ICollection<ContactEmail> Emails { get; internal set; }

        public ICollection<ContactAddress> Addresses { get; internal set; }

        public ICollection<ContactTelephone> Telephones { get; internal set; }

        public ICollection<ContactUrl> Urls { get; internal set; }

        public ICollection<ContactCustomExtension> CustomExtensions { get; internal set; }

        public ICollection<ContactInstantMessenger> InstantMessengers { get; internal set; }

        /// <summary>
        /// Reads and writes go straight to cardTableRef.Value, with no VerifyPartialRead call and
        /// no modification bit set on the contact.
        /// </summary>
        public ContactCard ContactCard
        {
            get
            {
                return this.cardTableRef.Value;
            }

            set
            {
                this.cardTableRef.Value = value;
            }
        }

        /// <summary>
        /// Same pass-through as ContactCard, but backed by imageTableRef.
        /// </summary>
        public ContactImage Image
        {
            get
            {
                return this.imageTableRef.Value;
            }

            set
            {
                this.imageTableRef.Value = value;
            }
        }

        /// <summary>
        /// The getter calls VerifyPartialRead before returning the field. The setter always calls
        /// OnBeforeSetterInvoked first, even when it then changes nothing, and updates only when
        /// the value differs or the column was not loaded.
        /// </summary>
        public ulong FolderId
        {
            get
            {
                this.VerifyPartialRead((ulong)ContactColumn.FolderId);
                return this.folderId;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                // Loaded state is read before the write, because the write itself clears the
                // partial-read flag and would hide that the column started out unloaded.
                var isPropertyAlreadyLoaded = this.IsPropertyLoaded((ulong)ContactColumn.FolderId);
                // The not-loaded branch means that assigning a value equal to the field's current
                // content still counts as a change. Example: the column is not loaded and folderId
                // holds 0, so FolderId = 0 ORs the FolderId mask and clears the flag. On a loaded
                // contact with folderId 5, assigning 5 leaves everything as it was.
                if (value != this.folderId || !isPropertyAlreadyLoaded)
                {
                    // OR accumulates masks, so changes already recorded for other columns are
                    // kept.
                    this.modificationBits |= (ulong)ContactColumn.FolderId;
                    this.folderId = value;
                    // Runs only after the field has been set, and only when the column was
                    // reported unloaded before this write.
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag((ulong)ContactColumn.FolderId);
                }
            }
        }

        /// <summary>
        /// String != compares values ordinally and case-sensitively, so changing "abc" to "ABC"
        /// marks RemoteId modified; null and "" also count as different.
        /// </summary>
        public string RemoteId
        {
            get
            {
                this.VerifyPartialRead((ulong)ContactColumn.RemoteId);
                return this.remoteId;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded((ulong)ContactColumn.RemoteId);
                if (value != this.remoteId || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= (ulong)ContactColumn.RemoteId;
                    this.remoteId = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag((ulong)ContactColumn.RemoteId);
                }
            }
        }

        /// <summary>
        /// OnBeforeSetterInvoked runs on every assignment here, including one that leaves a loaded
        /// value equal and so records nothing.
        /// </summary>
        public string ComponentIdentifier
        {
            get
            {
                this.VerifyPartialRead((ulong)ContactColumn.ComponentIdentifier);
                return this.componentIdentifier;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded((ulong)ContactColumn.ComponentIdentifier);
                if (value != this.componentIdentifier || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= (ulong)ContactColumn.ComponentIdentifier;
                    this.componentIdentifier = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag((ulong)ContactColumn.ComponentIdentifier);
                }
            }
        }

        /// <summary>
        /// Tracked through its own RemoteVersionId mask, separately from RemoteId, so changing one
        /// does not mark the other.
        /// </summary>
        public string RemoteVersionId
        {
            get
            {
                this.VerifyPartialRead((ulong)ContactColumn.RemoteVersionId);
                return this.remoteVersionId;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded((ulong)ContactColumn.RemoteVersionId);
                if (value != this.remoteVersionId || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= (ulong)ContactColumn.RemoteVersionId;
                    this.remoteVersionId = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag((ulong)ContactColumn.RemoteVersionId);
                }
            }
        }

        /// <summary>
        /// ClearSyncFlags writes through this setter, so a flag change follows the same rule: a
        /// loaded value that ends up equal records no modification.
        /// </summary>
        public SyncFlag SyncFlag
        {
            get
            {
                this.VerifyPartialRead((ulong)ContactColumn.SyncFlag);
                return this.syncFlag;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded((ulong)ContactColumn.SyncFlag);
                if (value != this.syncFlag || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= (ulong)ContactColumn.SyncFlag;
                    this.syncFlag = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag((ulong)ContactColumn.SyncFlag);
                }
            }
        }

        /// <summary>
        /// The setter only stores the value it is given; nothing here increments LocalVersion or
        /// compares it with another version.
        /// </summary>
        public ulong LocalVersion
        {
            get
            {
                this.VerifyPartialRead((ulong)ContactColumn.LocalVersion);
                return this.localVersion;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded((ulong)ContactColumn.LocalVersion);
                if (value != this.localVersion || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= (ulong)ContactColumn.LocalVersion;
                    this.localVersion = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag((ulong)ContactColumn.LocalVersion);
                }
            }
        }

        /// <summary>
        /// Kind values are compared with the enum != operator, that is, by their underlying numeric
        /// value.
        /// </summary>
        public Kind Type
        {
            get
            {
                this.VerifyPartialRead((ulong)ContactColumn.Type);
                return this.type;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded((ulong)ContactColumn.Type);
                if (value != this.type || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= (ulong)ContactColumn.Type;
                    this.type = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag((ulong)ContactColumn.Type);
                }
            }
        }

        public ClassificationType Class
        {
            get
            {
                this.VerifyPartialRead((ulong)ContactColumn.Class);
                return this.@class;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded((ulong)ContactColumn.Class);
                if (value != this.@class || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= (ulong)ContactColumn.Class;
                    this.@class = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag((ulong)ContactColumn.Class);
                }
            }
        }

        /// <summary>
        /// Each name part has its own mask, so editing only LastName leaves the bits of Prefix,
        /// FirstName, MiddleName and Suffix untouched.
        /// </summary>
        public string Prefix
        {
            get
            {
                this.VerifyPartialRead((ulong)ContactColumn.Prefix);
                return this.prefix;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded((ulong)ContactColumn.Prefix);
                if (value != this.prefix || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= (ulong)ContactColumn.Prefix;
                    this.prefix = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag((ulong)ContactColumn.Prefix);
                }
            }
        }

        /// <summary>
        /// Same ordinal, case-sensitive comparison as the other string columns; setting the same
        /// text again on a loaded contact is a no-op after OnBeforeSetterInvoked.
        /// </summary>
        public string FirstName
        {
            get
            {
                this.VerifyPartialRead((ulong)ContactColumn.FirstName);
                return this.firstName;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded((ulong)ContactColumn.FirstName);
                if (value != this.firstName || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= (ulong)ContactColumn.FirstName;
                    this.firstName = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag((ulong)ContactColumn.FirstName);
                }
            }
        }

        public string MiddleName
        {
            get
            {
                this.VerifyPartialRead((ulong)ContactColumn.MiddleName);
                return this.middleName;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded((ulong)ContactColumn.MiddleName);
                if (value != this.middleName || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= (ulong)ContactColumn.MiddleName;
                    this.middleName = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag((ulong)ContactColumn.MiddleName);
                }
            }
        }

        /// <summary>
        /// Changing LastName does not update DisplayName or FileAs; each is a separate column set
        /// on its own.
        /// </summary>
        public string LastName
        {
            get
            {
                this.VerifyPartialRead((ulong)ContactColumn.LastName);
                return this.lastName;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded((ulong)ContactColumn.LastName);
                if (value != this.lastName || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= (ulong)ContactColumn.LastName;
                    this.lastName = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag((ulong)ContactColumn.LastName);
                }
            }
        }

        public string Suffix
        {
            get
            {
                this.VerifyPartialRead((ulong)ContactColumn.Suffix);
                return this.suffix;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded((ulong)ContactColumn.Suffix);
                if (value != this.suffix || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= (ulong)ContactColumn.Suffix;
                    this.suffix = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag((ulong)ContactColumn.Suffix);
                }
            }
        }

        /// <summary>
        /// Stored independently; nothing here derives it from the name parts or refreshes it when
        /// they change.
        /// </summary>
        public string DisplayName
        {
            get
            {
                this.VerifyPartialRead((ulong)ContactColumn.DisplayName);
                return this.displayName;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded((ulong)ContactColumn.DisplayName);
                if (value != this.displayName || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= (ulong)ContactColumn.DisplayName;
                    this.displayName = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag((ulong)ContactColumn.DisplayName);
                }
            }
        }

        public string NickName
        {
            get
            {
                this.VerifyPartialRead((ulong)ContactColumn.NickName);
                return this.nickName;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded((ulong)ContactColumn.NickName);
                if (value != this.nickName || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= (ulong)ContactColumn.NickName;
                    this.nickName = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag((ulong)ContactColumn.NickName);
                }
            }
        }

        /// <summary>
        /// Uses the lifted != operator: null against a date counts as a change, and two nulls
        /// compare equal. DateTime equality compares ticks and ignores DateTimeKind, so the same
        /// ticks marked Utc and Local count as equal and mark nothing.
        /// </summary>
        public DateTime? Birthday
        {
            get
            {
                this.VerifyPartialRead((ulong)ContactColumn.Birthday);
                return this.birthday;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded((ulong)ContactColumn.Birthday);
                if (value != this.birthday || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= (ulong)ContactColumn.Birthday;
                    this.birthday = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag((ulong)ContactColumn.Birthday);
                }
            }
        }

        /// <summary>
        /// Enum comparison as for Type; assigning the same Gender on a loaded contact sets no bit.
        /// </summary>
        public Gender Gender
        {
            get
            {
                this.VerifyPartialRead((ulong)ContactColumn.Gender);
                return this.gender;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded((ulong)ContactColumn.Gender);
                if (value != this.gender || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= (ulong)ContactColumn.Gender;
                    this.gender = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag((ulong)ContactColumn.Gender);
                }
            }
        }

        /// <summary>
        /// Stored as given; it is not computed from the name fields here.
        /// </summary>
        public string FileAs
        {
            get
            {
                this.VerifyPartialRead((ulong)ContactColumn.FileAs);
                return this.fileAs;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded((ulong)ContactColumn.FileAs);
                if (value != this.fileAs || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= (ulong)ContactColumn.FileAs;
                    this.fileAs = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag((ulong)ContactColumn.FileAs);
                }
            }
        }

        /// <summary>
        /// Comment and Description are separate columns with separate masks; writing one never
        /// marks the other.
        /// </summary>
        public string Comment
        {
            get
            {
                this.VerifyPartialRead((ulong)ContactColumn.Comment);
                return this.comment;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded((ulong)ContactColumn.Comment);
                if (value != this.comment || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= (ulong)ContactColumn.Comment;
                    this.comment = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag((ulong)ContactColumn.Comment);
                }
            }
        }

        public string Description
        {
            get
            {
                this.VerifyPartialRead((ulong)ContactColumn.Description);
                return this.description;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded((ulong)ContactColumn.Description);
                if (value != this.description || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= (ulong)ContactColumn.Description;
                    this.description = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag((ulong)ContactColumn.Description);
                }
            }
        }

        /// <summary>
        /// Organization, Title and Department are independent columns, so changing one records only
        /// that column's mask.
        /// </summary>
        public string Organization
        {
            get
            {
                this.VerifyPartialRead((ulong)ContactColumn.Organization);
                return this.organization;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded((ulong)ContactColumn.Organization);
                if (value != this.organization || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= (ulong)ContactColumn.Organization;
                    this.organization = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag((ulong)ContactColumn.Organization);
                }
            }
        }

        public string Title
        {
            get
            {
                this.VerifyPartialRead((ulong)ContactColumn.Title);
                return this.title;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded((ulong)ContactColumn.Title);
                if (value != this.title || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= (ulong)ContactColumn.Title;
                    this.title = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag((ulong)ContactColumn.Title);
                }
            }
        }

        /// <summary>
        /// Same nullable comparison as Birthday, tracked under the Anniversary mask.
        /// </summary>
        public DateTime? Anniversary
        {
            get
            {
                this.VerifyPartialRead((ulong)ContactColumn.Anniversary);
                return this.anniversary;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded((ulong)ContactColumn.Anniversary);
                if (value != this.anniversary || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= (ulong)ContactColumn.Anniversary;
                    this.anniversary = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag((ulong)ContactColumn.Anniversary);
                }
            }
        }

        public string Department
        {
            get
            {
                this.VerifyPartialRead((ulong)ContactColumn.Department);
                return this.department;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded((ulong)ContactColumn.Department);
                if (value != this.department || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= (ulong)ContactColumn.Department;
                    this.department = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag((ulong)ContactColumn.Department);
                }
            }
        }

        /// <summary>
        /// Held as a plain string with no parsing or validation here; any text is stored.
        /// </summary>
        public string TimeZone
        {
            get
            {
                this.VerifyPartialRead((ulong)ContactColumn.TimeZone);
                return this.timeZone;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded((ulong)ContactColumn.TimeZone);
                if (value != this.timeZone || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= (ulong)ContactColumn.TimeZone;
                    this.timeZone = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag((ulong)ContactColumn.TimeZone);
                }
            }
        }

        /// <summary>
        /// Raw string with no URL check here; ordinal comparison means a change in letter case
        /// counts as a change.
        /// </summary>
        public string FbUrl
        {
            get
            {
                this.VerifyPartialRead((ulong)ContactColumn.FbUrl);
                return this.fbUrl;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded((ulong)ContactColumn.FbUrl);
                if (value != this.fbUrl || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= (ulong)ContactColumn.FbUrl;
                    this.fbUrl = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag((ulong)ContactColumn.FbUrl);
                }
            }
        }

        /// <summary>
        /// One string column; nothing here splits it into separate categories or normalizes its
        /// order.
        /// </summary>
        public string Categories
        {
            get
            {
                this.VerifyPartialRead((ulong)ContactColumn.Categories);
                return this.categories;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded((ulong)ContactColumn.Categories);
                if (value != this.categories || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= (ulong)ContactColumn.Categories;
                    this.categories = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag((ulong)ContactColumn.Categories);
                }
            }
        }

        /// <summary>
        /// The table-reference field initializers run before this body. It creates empty
        /// DataItemCollection instances for the six child lists but sets no scalar field, so every
        /// scalar keeps its type default: null, 0, or the enum's zero value.
        /// </summary>
        public Contact()
        {
            this.Addresses = new DataItemCollection<ContactAddress>();
            this.Emails = new DataItemCollection<ContactEmail>();
            this.Telephones = new DataItemCollection<ContactTelephone>();
            this.Urls = new DataItemCollection<ContactUrl>();
            this.CustomExtensions = new DataItemCollection<ContactCustomExtension>();
            this.InstantMessengers = new DataItemCollection<ContactInstantMessenger>();
        }

        // TableReferences
        public TableReference<ContactCard> cardTableRef = new TableReference<ContactCard>(null);

        /// <summary>
        /// Public field rather than property; Clone gives the copy new references for both card and
        /// image, so the copy and the original do not share a TableReference instance.
        /// </summary>
        public TableReference<ContactImage> imageTableRef = new TableReference<ContactImage>(null);

        /// <summary>
        /// Precondition: all six child collections must be non-null, because each one is enumerated
        /// with Select.
        /// </summary>
        object ICacheItem.Clone()
        {
            // MemberwiseClone copies every field, inherited ones included, so the copy starts out
            // sharing the original's child collections and table references; the following steps
            // replace those shared references.
            var item = (Contact)this.MemberwiseClone();
            // Called on the copy only; the original's recorded modifications are not touched.
            item.ClearModifications();

            // Fresh references constructed with null keep the copy from reaching the original's
            // card and image through a shared object.
            item.cardTableRef = new TableReference<ContactCard>(null);
            item.imageTableRef = new TableReference<ContactImage>(null);

            // Each child is cast to ICacheItem and cloned on its own; an element that does not
            // implement ICacheItem, or a clone of a different type, throws InvalidCastException.
            // ToList materializes the clones at once, so the copy's collections are List<T>, not
            // DataItemCollection<T>.
            var emails = this.Emails.Select(x => (ContactEmail)((ICacheItem)x).Clone()).ToList();
            var addresses = this.Addresses.Select(x => (ContactAddress)((ICacheItem)x).Clone()).ToList();
            var phones = this.Telephones.Select(x => (ContactTelephone)((ICacheItem)x).Clone()).ToList();
            var urls = this.Urls.Select(x => (ContactUrl)((ICacheItem)x).Clone()).ToList();
            var extensions = this.CustomExtensions.Select(x => (ContactCustomExtension)((ICacheItem)x).Clone()).ToList();
            var instantMessengers = this.InstantMessengers.Select(x => (ContactInstantMessenger)((ICacheItem)x).Clone()).ToList();

            // Assigned through the untracked internal setters, so attaching the cloned lists adds
            // no modification bits to the copy.
            item.Emails = emails;
            item.Addresses = addresses;
            item.Telephones = phones;
            item.Urls = urls;
            item.CustomExtensions = extensions;
            item.InstantMessengers = instantMessengers;

            return item;
        }

        /// <summary>
        /// Turns off only the given bits and keeps the rest. Example: if SyncFlag holds 0110 and
        /// flagsToClear is 0010, the result is 0110 &amp; 1101 = 0100. The read goes through the
        /// getter's VerifyPartialRead and the write through the setter, so clearing bits that are
        /// already clear on a loaded contact records no modification.
        /// </summary>
        public void ClearSyncFlags(SyncFlag flagsToClear)
        {
            this.SyncFlag &= ~flagsToClear;
        }
    }
}
