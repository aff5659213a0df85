/*
 * Account-scoped data context that builds on DataContext and exposes one appointment repository.
 * It sends the source, connection options, logger and database functions to the base class, and
 * builds the repository once with the account and email-address service.
 */
using OfficeSuite.Calendar.Storage.RepositoryInterfaces;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Data.Functions;
using OfficeSuite.Organizer.Storage.Enums;
using System.Collections.Generic;
using OfficeSuite.Calendar.Storage.Repositories;
using ILogger = OfficeSuite.Framework.ILogger;

namespace OfficeSuite.Calendar.Storage.Persistance
{
    public class CalendarAccountDbContext2 : DataContext, ICalendarAccountDbContext
    {
        private readonly Account account;
        private readonly IAccountEmailAddressService accountEmailAddressService;
        private readonly ILogger logger;

        public CalendarAccountDbContext2(
            string source,
            DataConnectionOptions dataConnectionOptions,
            Account account,
            IAccountEmailAddressService accountEmailAddressService,
            ILogger logger,
            IEnumerable<IDbFunction> functions) :
            base(source, dataConnectionOptions, logger, functions)
        {
            // Built before the fields below are assigned. Account and service reach the repository
            // as constructor arguments, so this order does not affect it.
            AppointmentsLight = new AppointmentLightRepository(this, account, accountEmailAddressService);
            this.account = account;
            this.accountEmailAddressService = accountEmailAddressService;
            this.logger = logger;
        }
        /// <summary>
        /// Get-only and set once in the constructor, so each context has exactly one repository
        /// instance for its whole lifetime.
        /// </summary>
        public IAppointmentLightRepository AppointmentsLight { get; }
    }
}
