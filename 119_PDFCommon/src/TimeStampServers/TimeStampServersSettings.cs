/*
 * Implements ITimeStampServersSettings by reading and writing the server list directly through
 * SettingsHelper, and picks the single server flagged as default.
 */
using QuareFen;
using QuareFen.Configuration;
using MiraLor.Models;
using PDFCommon.Utils;
using System.Collections.Generic;
using System.Linq;

namespace PDFCommon.TimeStampServers
{
    public class TimeStampServersSettings : ITimeStampServersSettings
    {
        public IEnumerable<TimeStampServer> Servers 
        { 
            get => SettingsHelper.TimeStampServers;
            set => SettingsHelper.TimeStampServers = value;
        }
        /// <summary>
        /// Returns null when no server is flagged. SingleOrDefault throws if more than one is.
        /// </summary>
        public TimeStampServer DefaultServer => Servers.SingleOrDefault(s => s.IsDefault);
    }
}
