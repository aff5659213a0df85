namespace OfficeSuite.Calendar.Core;

using Calendar.Common.Enums;
using Calendar.Core.Interfaces;
using Calendar.Core.ServiceInterfaces;
using Calendar.Core.Services;
using Calendar.Core.Sync.Dispatching;
using Calendar.Core.Sync.Protocols.Abstractions.Dispatching;
using Calendar.Core.Sync.Protocols.CalDav.Dispatching;
using OfficeSuite.DependencyInjection;
using Organizer.Core;
using Organizer.Core.ServiceInterfaces;
using Organizer.Core.Services;
using OfficeSuite.Protocols.Http.Contracts;

public static partial class RegistrationExtensions
{
    /// <summary>
    /// The account's commands executor and service and its spooler and poller: a local account runs its commands on
    /// the local spooler and polls nothing (its poller's synchronizator, 076's local one, does nothing); a CalDAV account's spooler runs on its own thread and reaches the server
    /// through the DAV executor on the account's own login, and its poller runs the calendar synchronizator. Exchange and Graph register theirs in their own parts.
    /// </summary>
    private static IServiceCollection AddSynchronizationServices(this IServiceCollection services,
        CalendarAccountScopeRegistrationContext context)
    {
        services.AddSingleton<ICalendarCommandsExecutor, CalendarCommandExecutor>();
        services.AddSingleton<ICalendarCommandsService, CalendarCommandsService>();
        if (context.CalendarAccountType == CalendarAccountType.Local)
        {
            services.AddSingleton<ICalendarSpooler, LocalCalendarSpooler>();
            services.AddSingleton<IPollingService, NullPollingService>();
            services.AddSingleton<ISynchronizator, Contacts.Core.Local.LocalContactsSynchronizator>();
        }
        else if (context.CalendarAccountType == CalendarAccountType.CalDav)
        {
            services.AddTransient<Organizer.Core.Sync.Execution.ICommandBus, Organizer.Core.Sync.Execution.CommandBus>();
            services.AddSpooler<ICalendarSpooler, CalDavCalendarSpooler>("CalDav");
            services.AddSingleton<ISynchronizator, Calendar.Core.Sync.Services.CalendarSynchronizator>();
            services.AddSingleton<IHttpRequestExecutor>(sp => sp.GetService<Func<IAuthenticationProvider, IHttpRequestExecutor>>()(sp.GetService<IAuthenticationProvider>()));
            services.AddSingleton<IPollingService, PollingService>();
        }

        return services;
    }
}
