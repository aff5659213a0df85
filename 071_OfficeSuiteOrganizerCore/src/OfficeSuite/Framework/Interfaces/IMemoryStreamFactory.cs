using System.IO;

namespace OfficeSuite.Framework.Interfaces
{
    /// <summary>
    /// Hands out the memory streams that message parts and images are copied into.
    /// </summary>
    public interface IMemoryStreamFactory
    {
        MemoryStream GetStream();
    }
}
