/*
 * Hands out memory streams from one RecyclableMemoryStreamManager, which a static field shares
 * across all factory instances, so pooled buffers are reused.
 */
using System.IO;
using Microsoft.IO;
using OfficeSuite.Framework.Interfaces;

namespace OfficeSuite.Organizer.Core
{
    class RecyclableMemoryStreamFactory : IMemoryStreamFactory
    {
        static RecyclableMemoryStreamManager RecyclableMemoryStreamManager = new RecyclableMemoryStreamManager();

        public MemoryStream GetStream() => RecyclableMemoryStreamManager.GetStream();
    }
}
