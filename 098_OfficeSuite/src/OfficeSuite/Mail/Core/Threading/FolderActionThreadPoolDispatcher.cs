/*
 * Adds no behavior to SequentialThreadPoolDispatcher; it only lets one serial dispatcher be used
 * under several folder-action interfaces, and like the base it is constructed against the owner
 * dispatcher's thread.
 */
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Mail.Core.Interfaces;

namespace OfficeSuite.Mail.Core.Threading
{
    public class FolderActionThreadPoolDispatcher : SequentialThreadPoolDispatcher, Organizer.Core.Threading.IMailFolderActionThreadPoolDispatcher,
        Organizer.Core.Threading.ICalendarFolderActionThreadPoolDispatcher, Organizer.Core.Threading.IContactsFolderActionThreadPoolDispatcher,
        Organizer.Core.Threading.IUnreadCountThreadPoolDispatcher
    {
        public FolderActionThreadPoolDispatcher(IDispatcher ownerThreadDispatcher)
            : base(ownerThreadDispatcher)
        {
        }
    }
}
