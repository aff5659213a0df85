/*
 * Logging contract for debug and info messages, plus info and error entries that carry an
 * exception.
 */
using System;
namespace OfficeSuite.TagManager.GarnoVia;

public interface ITagManagerLogger
{
    void LogDebug(string message);

    void LogInfo(string message);

    void LogInfo(string message, Exception exception);

    void LogError(string message, Exception exception);
}
