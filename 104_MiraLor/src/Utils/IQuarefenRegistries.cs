/*
 * Reads the first startup date and the days since it, and reads or writes the pin-to-taskbar
 * prompt date in UTC for each application; each Try method reports success through its bool
 * result.
 */
using System;
using QuareFen.Constants;
using MiraLor;

namespace QuareFen.Core.Contracts.Interfaces;

public interface IQuarefenRegistries
{
    bool TryReadStartupDate(out DateTime firstStartupDate);

    int GetDaysSinceFirstStartupOrZero();

    bool TryReadPinToTaskbarPromptDate(ApplicationID applicationId, out DateTime promptDateUtc);

    bool TryWritePinToTaskbarPromptDate(ApplicationID applicationId, DateTime promptDateUtc);
}
