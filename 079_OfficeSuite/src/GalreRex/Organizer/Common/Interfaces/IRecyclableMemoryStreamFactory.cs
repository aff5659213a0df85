using System.IO;

namespace GalreRex.Organizer.Common.Interfaces
{
    public interface IRecyclableMemoryStreamFactory
    {
        /// <summary>
        /// Returns a plain MemoryStream so callers need no pooling-specific type.
        /// </summary>
        MemoryStream GetStream();
    }
}
