/*
 * Hands out pooled memory streams from one RecyclableMemoryStreamManager held in a static field,
 * so every instance of this factory draws from the same buffer pool.
 */
using System.IO;
using Microsoft.IO;
using OfficeSuite.Organizer.Common.Interfaces;

namespace OfficeSuite.Organizer.App.Core
{
    public class RecyclableMemoryStreamFactory : IRecyclableMemoryStreamFactory
    {
        private static RecyclableMemoryStreamManager RecyclableMemoryStreamManager = new RecyclableMemoryStreamManager();
        public MemoryStream GetStream() 
        {
            return RecyclableMemoryStreamManager.GetStream();
        }
    }
}
