/*
 * Row pairing an Id with whether it has subfolders.
 */
namespace OfficeSuite.Organizer.Storage.Entities
{
    public class SubfoldersCache
    {
        public long Id { get; set; }
        public bool HasSubfolders { get; set; }
    }
}
