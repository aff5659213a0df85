/*
 * Configures an account from a context, returns whether it succeeded, and must be disposed.
 */
using System;

namespace OfficeSuite.Organizer.Core.ServiceInterfaces
{
    public interface IOrganizerAccountConfigurator : IDisposable
    {
        bool Configure(AccountConfigurationContext context);
    }
}
