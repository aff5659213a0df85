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
    /// A contact row whose scalar fields each own one bit of a ulong mask, starting at 2 and
    /// doubling in declaration order up to 134217728 for Categories. The same bit marks the field
    /// as modified in modificationBits and is the one checked and cleared for partial reads, so a
    /// new field needs the next free power of two in all three places.
    /// </summary>
    public class Contact : DataItem, ICacheItem, IPersonName, ISynchronizableEntity, IHasRemoteId, IHasReadOnlyRemoteId
    {
        private ulong folderId;
        private string remoteId;
        private string componentIdentifier;
        private string remoteVersionId;
        private SyncFlag syncFlag;
        private ulong localVersion;
        private Kind type;
        private ClassificationType @class;
        private string prefix;
        private string firstName;
        private string middleName;
        private string lastName;
        private string suffix;
        private string displayName;
        private string nickName;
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
        /// Assigns the backing fields directly, so building a contact this way sets no modification
        /// bits and skips OnBeforeSetterInvoked. The entity starts out looking unchanged. The
        /// collection properties are left null here, unlike in the parameterless constructor.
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
        /// The collections are not tracked through modificationBits. Changes to their items show up
        /// only in the items' own modification bits.
        /// </summary>
        public ICollection<ContactEmail> Emails { get; internal set; }

        public ICollection<ContactAddress> Addresses { get; internal set; }

        public ICollection<ContactTelephone> Telephones { get; internal set; }

        public ICollection<ContactUrl> Urls { get; internal set; }

        public ICollection<ContactCustomExtension> CustomExtensions { get; internal set; }

        public ICollection<ContactInstantMessenger> InstantMessengers { get; internal set; }

        /// <summary>
        /// Stored through cardTableRef rather than as a field, so the card has no bit in this
        /// contact's mask.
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

        public ulong FolderId
        {
            get
            {
                // Throws or refuses through VerifyPartialRead when bit 2 was not part of a partial
                // load, so a caller never reads a default that only looks like stored data.
                this.VerifyPartialRead(2ul);
                return this.folderId;
            }

            set
            {
                // Runs before the comparison, so the hook fires even when the value turns out to
                // be unchanged.
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded(2ul);
                // A field that was never loaded is always written and marked modified, even when
                // the new value equals the default in the field. Without this, setting FolderId to
                // 0 on a partly loaded contact would be dropped, and the field would stay
                // unreadable.
                if (value != this.folderId || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= 2ul;
                    this.folderId = value;
                    // Assigning a value makes the field readable from then on, so the partial-read
                    // flag for this bit is cleared only on that first write.
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag(2ul);
                }
            }
        }

        public string RemoteId
        {
            get
            {
                this.VerifyPartialRead(4ul);
                return this.remoteId;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded(4ul);
                if (value != this.remoteId || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= 4ul;
                    this.remoteId = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag(4ul);
                }
            }
        }

        public string ComponentIdentifier
        {
            get
            {
                this.VerifyPartialRead(8ul);
                return this.componentIdentifier;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded(8ul);
                if (value != this.componentIdentifier || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= 8ul;
                    this.componentIdentifier = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag(8ul);
                }
            }
        }

        public string RemoteVersionId
        {
            get
            {
                this.VerifyPartialRead(16ul);
                return this.remoteVersionId;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded(16ul);
                if (value != this.remoteVersionId || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= 16ul;
                    this.remoteVersionId = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag(16ul);
                }
            }
        }

        public SyncFlag SyncFlag
        {
            get
            {
                this.VerifyPartialRead(32ul);
                return this.syncFlag;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded(32ul);
                if (value != this.syncFlag || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= 32ul;
                    this.syncFlag = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag(32ul);
                }
            }
        }

        public ulong LocalVersion
        {
            get
            {
                this.VerifyPartialRead(64ul);
                return this.localVersion;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded(64ul);
                if (value != this.localVersion || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= 64ul;
                    this.localVersion = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag(64ul);
                }
            }
        }

        public Kind Type
        {
            get
            {
                this.VerifyPartialRead(128ul);
                return this.type;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded(128ul);
                if (value != this.type || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= 128ul;
                    this.type = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag(128ul);
                }
            }
        }

        public ClassificationType Class
        {
            get
            {
                this.VerifyPartialRead(256ul);
                return this.@class;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded(256ul);
                if (value != this.@class || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= 256ul;
                    this.@class = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag(256ul);
                }
            }
        }

        public string Prefix
        {
            get
            {
                this.VerifyPartialRead(512ul);
                return this.prefix;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded(512ul);
                if (value != this.prefix || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= 512ul;
                    this.prefix = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag(512ul);
                }
            }
        }

        public string FirstName
        {
            get
            {
                this.VerifyPartialRead(1024ul);
                return this.firstName;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded(1024ul);
                if (value != this.firstName || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= 1024ul;
                    this.firstName = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag(1024ul);
                }
            }
        }

        public string MiddleName
        {
            get
            {
                this.VerifyPartialRead(2048ul);
                return this.middleName;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded(2048ul);
                if (value != this.middleName || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= 2048ul;
                    this.middleName = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag(2048ul);
                }
            }
        }

        public string LastName
        {
            get
            {
                this.VerifyPartialRead(4096ul);
                return this.lastName;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded(4096ul);
                if (value != this.lastName || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= 4096ul;
                    this.lastName = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag(4096ul);
                }
            }
        }

        public string Suffix
        {
            get
            {
                this.VerifyPartialRead(8192ul);
                return this.suffix;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded(8192ul);
                if (value != this.suffix || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= 8192ul;
                    this.suffix = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag(8192ul);
                }
            }
        }

        public string DisplayName
        {
            get
            {
                this.VerifyPartialRead(16384ul);
                return this.displayName;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded(16384ul);
                if (value != this.displayName || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= 16384ul;
                    this.displayName = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag(16384ul);
                }
            }
        }

        public string NickName
        {
            get
            {
                this.VerifyPartialRead(32768ul);
                return this.nickName;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded(32768ul);
                if (value != this.nickName || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= 32768ul;
                    this.nickName = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag(32768ul);
                }
            }
        }

        public DateTime? Birthday
        {
            get
            {
                this.VerifyPartialRead(65536ul);
                return this.birthday;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded(65536ul);
                // Nullable comparison treats null and a value as different, so clearing a birthday
                // to null counts as a change. Two nulls count as equal.
                if (value != this.birthday || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= 65536ul;
                    this.birthday = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag(65536ul);
                }
            }
        }

        public Gender Gender
        {
            get
            {
                this.VerifyPartialRead(131072ul);
                return this.gender;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded(131072ul);
                if (value != this.gender || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= 131072ul;
                    this.gender = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag(131072ul);
                }
            }
        }

        public string FileAs
        {
            get
            {
                this.VerifyPartialRead(262144ul);
                return this.fileAs;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded(262144ul);
                if (value != this.fileAs || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= 262144ul;
                    this.fileAs = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag(262144ul);
                }
            }
        }

        public string Comment
        {
            get
            {
                this.VerifyPartialRead(524288ul);
                return this.comment;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded(524288ul);
                if (value != this.comment || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= 524288ul;
                    this.comment = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag(524288ul);
                }
            }
        }

        public string Description
        {
            get
            {
                this.VerifyPartialRead(1048576ul);
                return this.description;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded(1048576ul);
                if (value != this.description || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= 1048576ul;
                    this.description = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag(1048576ul);
                }
            }
        }

        public string Organization
        {
            get
            {
                this.VerifyPartialRead(2097152ul);
                return this.organization;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded(2097152ul);
                if (value != this.organization || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= 2097152ul;
                    this.organization = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag(2097152ul);
                }
            }
        }

        public string Title
        {
            get
            {
                this.VerifyPartialRead(4194304ul);
                return this.title;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded(4194304ul);
                if (value != this.title || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= 4194304ul;
                    this.title = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag(4194304ul);
                }
            }
        }

        public DateTime? Anniversary
        {
            get
            {
                this.VerifyPartialRead(8388608ul);
                return this.anniversary;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded(8388608ul);
                if (value != this.anniversary || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= 8388608ul;
                    this.anniversary = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag(8388608ul);
                }
            }
        }

        public string Department
        {
            get
            {
                this.VerifyPartialRead(16777216ul);
                return this.department;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded(16777216ul);
                if (value != this.department || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= 16777216ul;
                    this.department = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag(16777216ul);
                }
            }
        }

        public string TimeZone
        {
            get
            {
                this.VerifyPartialRead(33554432ul);
                return this.timeZone;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded(33554432ul);
                if (value != this.timeZone || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= 33554432ul;
                    this.timeZone = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag(33554432ul);
                }
            }
        }

        public string FbUrl
        {
            get
            {
                this.VerifyPartialRead(67108864ul);
                return this.fbUrl;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded(67108864ul);
                if (value != this.fbUrl || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= 67108864ul;
                    this.fbUrl = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag(67108864ul);
                }
            }
        }

        public string Categories
        {
            get
            {
                this.VerifyPartialRead(134217728ul);
                return this.categories;
            }

            set
            {
                this.OnBeforeSetterInvoked();

                var isPropertyAlreadyLoaded = this.IsPropertyLoaded(134217728ul);
                if (value != this.categories || !isPropertyAlreadyLoaded)
                {
                    this.modificationBits |= 134217728ul;
                    this.categories = value;
                    if (!isPropertyAlreadyLoaded)
                        this.ClearPartialReadFlag(134217728ul);
                }
            }
        }

        /// <summary>
        /// A newly created contact starts with empty tracked collections. The internal constructor,
        /// used for loaded rows, leaves them unset.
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

        public TableReference<ContactImage> imageTableRef = new TableReference<ContactImage>(null);

        /// <summary>
        /// Copies the contact for the cache. The copy reports no modifications, gets fresh empty
        /// table references so it does not share the original's card or image holders, and gets its
        /// own cloned items in each collection.
        /// </summary>
        object ICacheItem.Clone()
        {
            // MemberwiseClone copies every scalar field along with the partial-read state. Only
            // the modification bits are reset on the next line.
            var item = (Contact)this.MemberwiseClone();
            item.ClearModifications();

            item.cardTableRef = new TableReference<ContactCard>(null);
            item.imageTableRef = new TableReference<ContactImage>(null);

            // Every item must implement ICacheItem, or the cast throws. The copies are plain
            // Lists, not DataItemCollection, so the clone's collections differ in type from those
            // of a new Contact.
            var emails = this.Emails.Select(x => (ContactEmail)((ICacheItem)x).Clone()).ToList();
            var addresses = this.Addresses.Select(x => (ContactAddress)((ICacheItem)x).Clone()).ToList();
            var phones = this.Telephones.Select(x => (ContactTelephone)((ICacheItem)x).Clone()).ToList();
            var urls = this.Urls.Select(x => (ContactUrl)((ICacheItem)x).Clone()).ToList();
            var extensions = this.CustomExtensions.Select(x => (ContactCustomExtension)((ICacheItem)x).Clone()).ToList();
            var instantMessengers = this.InstantMessengers.Select(x => (ContactInstantMessenger)((ICacheItem)x).Clone()).ToList();

            item.Emails = emails;
            item.Addresses = addresses;
            item.Telephones = phones;
            item.Urls = urls;
            item.CustomExtensions = extensions;
            item.InstantMessengers = instantMessengers;

            return item;
        }

        /// <summary>
        /// Goes through the SyncFlag setter, so the partial-read check and modification tracking
        /// apply. Example: flags A|B with A cleared leave B. Clearing flags that are not set
        /// changes nothing, and the bit is not marked unless the field was unloaded.
        /// </summary>
        public void ClearSyncFlags(SyncFlag flagsToClear)
        {
            // The getter runs first, so this fails the same way a read does when SyncFlag was not
            // loaded.
            this.SyncFlag &= ~flagsToClear;
        }
    }
}
