using GalreRex.Calendar.Storage.RepositoryInterfaces;
using GalreRex.Organizer.Common.Data;
using GalreRex.Organizer.Core.ServiceInterfaces;
using GalreRex.Organizer.Data;
using GalreRex.Organizer.Data.Functions;
using GalreRex.Organizer.Storage.Enums;
using System.Collections.Generic;
using GalreRex.Calendar.Storage.Repositories;
using ILogger = GalreRex.Framework.ILogger;

namespace GalreRex.Calendar.Storage.Persistance
{
    /// <summary>
    /// Account-scoped data context that exposes only the light appointment repository.
    /// </summary>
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
            // The repository is built before the fields below are assigned, so it must take
            // account and address service from the constructor arguments; reading this context's
            // fields during its construction would see nulls.
            AppointmentsLight = new AppointmentLightRepository(this, account, accountEmailAddressService);
            this.account = account;
            this.accountEmailAddressService = accountEmailAddressService;
            this.logger = logger;
        }
        public IAppointmentLightRepository AppointmentsLight { get; }
    }
}
