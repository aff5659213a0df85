using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Mail.Core.Interfaces;

namespace OfficeSuite.Mail.Core.Threading
{
    /// <summary>
    /// Separate type so folder actions get their own one-at-a-time queue, independent of other
    /// dispatchers.
    /// </summary>
    public class FolderActionThreadPoolDispatcher : SequentialThreadPoolDispatcher, Organizer.Core.Threading.IMailFolderActionThreadPoolDispatcher
    {
        public FolderActionThreadPoolDispatcher(IDispatcher ownerThreadDispatcher)
            : base(ownerThreadDispatcher)
        {
        }
    }
}
