/*
 * Storage entity contract that adds a settable integer Id to IHasId.
 */
using OfficeSuite.Organizer.Common.Interfaces;

namespace OfficeSuite.Storage.Data
{
    public interface IDbEntity : IHasId
    {
        int Id { get; set; }
    }
}
