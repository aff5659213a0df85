/*
 * Carries a file identifier and the file name, owner name and access string as get-only values set
 * once in the constructor. No argument is checked, so any of them, including both FileId fields,
 * may be null.
 */
using OfficeSuite.BrivoVia.Data;

namespace MiraLor.PubSubEvents
{
    public class SharedLinkRecentPayload
    {
        public SharedLinkRecentPayload(string account, string fileKey, string fileName, string ownerName, string access)
        {
            FileId = new FileId
            {
                Account = account,
                Key = fileKey,
            };

            FileName = fileName;
            OwnerName = ownerName;
            Access = access;
        }

        public FileId FileId { get; }
        public string FileName { get; }
        public string OwnerName { get; }
        public string Access { get; }
    }
}
