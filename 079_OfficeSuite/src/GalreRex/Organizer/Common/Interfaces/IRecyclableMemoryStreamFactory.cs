/*
 * Supplies MemoryStream instances through a single GetStream method.
 */
using System.IO;

namespace OfficeSuite.Organizer.Common.Interfaces
{
    public interface IRecyclableMemoryStreamFactory
    {
        MemoryStream GetStream();
    }
}
