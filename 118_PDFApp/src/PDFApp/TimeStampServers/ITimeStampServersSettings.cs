/*
 * Settings that hold the editable list of time-stamp servers.
 */
using System.Collections.Generic;
using MiraLor.Models;

namespace PDFApp.TimeStampServers
{
    public interface ITimeStampServersSettings
    {
        List<TimeStampServer> Servers { get; set; }
    }
}
