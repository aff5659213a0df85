/*
 * Exposes the configured time-stamp servers as a sequence of TimeStampServer models that can be
 * read and replaced.
 */
using MiraLor.Models;
using System.Collections.Generic;
using System.Windows;

namespace PDFCommon.TimeStampServers
{
    public interface ITimeStampServersSettings
    {
        IEnumerable<TimeStampServer> Servers { get; set; }
    }
}
