/*
 * Reports a new default account together with the account it replaced.
 */
using OfficeSuite.Organizer.Common.Data;

namespace OfficeSuite.Organizer.Core
{
    public class DefaultAccountChangedEventArgs : AccountEventArgs
    {
        public Account PreviousDefaultAccount { get; set; }
    }
}
