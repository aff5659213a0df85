/*
 * Carries an Id and a HasSubfolders flag, filled by MapSubfoldersCache without any dirty-state
 * reset.
 */
namespace OfficeSuite.Mail.Storage.Entities
{
    public class SubfoldersCache
    {
        public long Id { get; set; }

        public bool HasSubfolders { get; set; }
    }
}
