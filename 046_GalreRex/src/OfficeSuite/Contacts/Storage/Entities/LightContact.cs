/*
 * A lightweight contact entity carrying its display name, folder and sync state, plus one email
 * and an edit flag.
 */
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Storage.Data;

namespace OfficeSuite.Contacts.Storage.Entities
{
    public class LightContact : BaseDbEntity
    {
        /// <summary>
        /// The SyncFlag, DisplayName and FolderId setters go through the base class SetProperty.
        /// Email and CanEdit are plain auto-properties that bypass that path.
        /// </summary>
        private SyncFlag syncFlag;
        private string displayName;
        private int folderId;

        public ContactEmail Email { get; set; }

        public bool CanEdit { get; set; }

        public SyncFlag SyncFlag
        {
            get => syncFlag;
            set => SetProperty(ref syncFlag, value);
        }

        public string DisplayName
        {
            get => displayName;
            set => SetProperty(ref displayName, value);
        }

        public int FolderId
        {
            get => folderId;
            set => SetProperty(ref folderId, value);
        }
    }
}
