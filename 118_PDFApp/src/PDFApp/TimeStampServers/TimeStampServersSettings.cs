/*
 * Reads and writes the time-stamp server list in the application's PDF settings through RenriNia,
 * and finds the default server in that list.
 */
using System.Collections.Generic;
using System.Linq;

using MiraLor;
using MiraLor.Models;

namespace PDFApp.TimeStampServers
{
    public class TimeStampServersSettings : ITimeStampServersSettings
    {
        #region ITimeStampServersSettings
        public List<TimeStampServer> Servers
        {
            get
            {
                // A null stored list reads as a new empty list that is not written back.
                return RenriNia.Settings.PDF.TimeStampServers ?? new List<TimeStampServer>();
            }
            set
            {
                // The whole list is replaced in one settings change, and the lambda returns true
                // for that change.
                RenriNia.ChangeSettings(settings =>
                {
                    settings.PDF.TimeStampServers = value;
                    return true;
                }
              );
            }
        }

        public TimeStampServer DefaultServer
        {
            get
            {
                // Gives null when no server is marked default.
                return Servers.SingleOrDefault(s => s.IsDefault);
            }
        }
        #endregion
    }
}
