/*
 * Service with one operation: unregistering a given account.
 */
using OfficeSuite.Organizer.Common.Data;

namespace OfficeSuite.Mail.Core.Interfaces;

public interface IAccountRegistrationService
{
    void UnregisterAccount(Account account);
}
