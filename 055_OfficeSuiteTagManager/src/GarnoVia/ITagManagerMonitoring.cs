/*
 * Contract for reporting warnings, and errors with their exception, to monitoring.
 */
using System;
namespace OfficeSuite.TagManager.GarnoVia;

public interface ITagManagerMonitoring
{
    void SendWarning(string message);

    void SendError(string message, Exception ex);
}
