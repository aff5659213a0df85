/*
 * Loads light appointment entities for a calendar account by plugging the account's appointment
 * data service into the generic data manager loader. Construction only forwards its dependencies
 * to the base class.
 */
using System.Collections.Generic;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.CollectionView;
using OfficeSuite.Calendar.Core;
using Prism.Events;
using System.Linq.Expressions;
using OfficeSuite.Organizer.Wpf.Interfaces;

namespace OfficeSuite.Calendar.Wpf.CollectionView
{
    internal class AppointmentListDataManagerDataLoader : DataManagerDataLoader<ICalendarAccount, AppointmentLight>
    {
        public AppointmentListDataManagerDataLoader(ILogger logger,
            IApplication application,
            QueryOptionsFactory queryOptionsFactory,
            IQueryExpressionBuilder<AppointmentLight> queryExpressionBuilder)
            : base
            (
                logger,
                application,
                queryOptionsFactory,
                queryExpressionBuilder
            )
        {
        }

        /// <summary>
        /// Passes the filter expressions unchanged to the account's appointment data service and
        /// returns that list as is; no filtering or caching happens here.
        /// </summary>
        protected override List<AppointmentLight> GetEntities(ICalendarAccount account, IEnumerable<Expression<System.Func<AppointmentLight, bool>>> ids)
        {
            return account.AppointmentLightDataService.GetAppointments(ids);
        }
    }
}
