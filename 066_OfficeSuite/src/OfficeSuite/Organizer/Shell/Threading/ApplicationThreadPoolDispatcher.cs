/*
 * Exposes SequentialThreadPoolDispatcher under the application dispatcher interface, passing the
 * owner thread's dispatcher to the base class unchanged.
 */
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core.Threading;
using OfficeSuite.Mail.Core.Threading;

namespace OfficeSuite.Organizer.Shell.Threading
{
    internal class ApplicationThreadPoolDispatcher : SequentialThreadPoolDispatcher, IApplicationThreadPoolDispatcher
    {
        public ApplicationThreadPoolDispatcher(IDispatcher ownerThreadDispatcher)
            : base(ownerThreadDispatcher)
        {
        }
    }
}
