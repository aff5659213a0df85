/*
 * Registers a singleton dictionary that maps each account type (mail, calendar, contacts) to a
 * factory returning that type's account. Each factory looks for a per-type service provider in a
 * ServiceProviderMap resolved from the root provider. If none is found, it creates a child scope
 * of the organizer scope, runs the registered scope callbacks on it, and records the new provider.
 * It then resolves the account from that provider.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using OfficeSuite.Calendar.Core;
using OfficeSuite.Contacts.Core;
using OfficeSuite.DependencyInjection;
using OfficeSuite.Mail.Core;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Shell.Data;

using IServiceProvider = OfficeSuite.DependencyInjection.IServiceProvider;

namespace OfficeSuite.Organizer.Shell
{
    public static class AccountRegistrationExtensions
    {
        public static void RegisterAccountServices(this IServiceCollection organizerServices, Account account, IServiceScope<IOrganizerAccount> organizerScope)
        {
            // The dictionary is built when the singleton is first resolved, and rootScope becomes
            // the provider that each factory searches and reads its callbacks from.
            organizerServices.AddSingleton(
                (rootScope) => new Dictionary<AccountType, Func<IAccount>>
                    {
                        // Registering account services
                        { AccountType.Mail, RegisterAccountServicesInternal<IMailAccount>(AccountType.Mail, rootScope, organizerScope, static (sp) => sp.GetService<IMailAccount>()) },
                        { AccountType.Calendar, RegisterAccountServicesInternal<ICalendarAccount>(AccountType.Calendar, rootScope, organizerScope, static (sp) => sp.GetService<ICalendarAccount>()) },
                        { AccountType.Contacts, RegisterAccountServicesInternal<IContactsAccount>(AccountType.Contacts, rootScope, organizerScope, static (sp) => sp.GetService<IContactsAccount>()) },
                    }
                );
        }

        private static Func<IAccount> RegisterAccountServicesInternal<TAccount>(AccountType accountType, IServiceProvider sp, IServiceScope<IOrganizerAccount> organizerScope, Func<IServiceProvider, IAccount> accountFactory) where TAccount : class, IAccount 
        {
            // Nothing runs until the returned factory is invoked, and each invocation repeats the
            // lookup.
            return () =>
            {
                if(!TryGetAccountServiceProvider(sp, accountType, out IServiceProvider? accountServiceProvider))
                {
                    accountServiceProvider = organizerScope.CreateChildScope<TAccount>(childScope =>
                    {
                        IEnumerable<Action<IServiceScope<TAccount>>> defaultCallbacks = sp.GetAllServices<Action<IServiceScope<TAccount>>>();
                        IEnumerable<Action<IServiceScope<IAccount>>> generalAccountCallbacks = sp.GetAllServices<Action<IServiceScope<IAccount>>>();
                        
                        // Union drops callbacks that compare equal, so a delegate registered for
                        // both the specific and the general account scope runs once.
                        foreach (var callback in defaultCallbacks.Union(generalAccountCallbacks))
                        {
                            callback(childScope);
                        }
                    });

                    // The provider is stored under its account type in the map resolved from the
                    // new provider itself.
                    accountServiceProvider.GetService<ServiceProviderMap<AccountType>>()[accountType] = accountServiceProvider;
                }

                // The factory lambdas passed in resolve the matching account interface from this
                // provider.
                return accountFactory(accountServiceProvider);
            };
        }

        private static bool TryGetAccountServiceProvider(IServiceProvider parentContainerProvider, AccountType accountType, out IServiceProvider accountServiceProvider)
        {
            // TryGetValue returns false when no provider has been stored for the type.
            ServiceProviderMap<AccountType> serviceProviderMap = parentContainerProvider.GetService<ServiceProviderMap<AccountType>>();

            return serviceProviderMap.TryGetValue(accountType, out accountServiceProvider);
        }
    }
}
