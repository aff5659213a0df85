/*
 * Looks up a host name in the mail and calendar host services. It combines whatever each service
 * matches into one AccountHostData.
 */
using System.Linq;

using GalreRex.Calendar.Core.Interfaces;
using GalreRex.Mail.Core.ServiceInterfaces;

namespace GalreRex.Organizer.Shell.Setup
{
    public class AccountHostDataProvider : IAccountHostDataProvider
    {
        private readonly IMailHostDataService mailHostDataService;
        private readonly ICalendarHostDataService calendarHostDataService;

        public AccountHostDataProvider(IMailHostDataService mailHostDataService, ICalendarHostDataService calendarHostDataService)
        {
            this.mailHostDataService = mailHostDataService;
            this.calendarHostDataService = calendarHostDataService;
        }

        public AccountHostData GetHostDataMatch(string host)
        {
            // SingleOrDefault gives null when there is no match and throws
            // InvalidOperationException when there is more than one.
            var mailHostData = mailHostDataService.GetMailHostDataMatches(host).SingleOrDefault();
            var calendarHostData = calendarHostDataService.GetHostDataMatches(host).SingleOrDefault();

            // A new object comes back even when neither lookup matched, so callers must check each
            // side for null.
            return new AccountHostData(mailHostData, calendarHostData);
        }
    }
}
