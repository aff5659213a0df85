/*
 * Immutable bundle of an account with its account type and connection type, set once through the
 * constructor and read-only afterwards.
 */
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;

namespace OfficeSuite.Organizer.Wpf.Core
{
    public class AuthenticationFailedData
    {
        public AuthenticationFailedData(Account account, AccountType accountType, ConnectionType connectionType)
        {
            Account = account;
            AccountType = accountType;
            ConnectionType = connectionType;
        }

        public Account Account { get; }

        public AccountType AccountType { get; }

        public ConnectionType ConnectionType { get; }
    }
}
