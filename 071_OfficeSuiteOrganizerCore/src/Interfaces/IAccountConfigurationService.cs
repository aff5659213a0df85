/*
 * Contract with three Configure overloads: one takes a typed CreateAccountContext, one takes
 * contexts keyed by AccountType, and one takes a single context; only the dictionary form returns
 * a bool.
 */
using System.Collections.Generic;
using OfficeSuite.Organizer.Common.Enums;

namespace OfficeSuite.Organizer.Core.Interfaces
{
    public interface IAccountConfigurationService
    {
        void Configure<TAccountContext>(TAccountContext context) where TAccountContext : CreateAccountContext;

        bool Configure(IReadOnlyDictionary<AccountType, IAccountConfigurationContext> accountContexts);

        void Configure(IAccountConfigurationContext configuratorContext);
    }
}
