/*
 * Trial dialog state: the first start with a trial included, in UTC.
 */
using System;

namespace MiraLor.Settings;

public interface IOldTrialDialogSettings
{
    DateTime FirstStartWithTrialIncludedUtc { get; set; }
}
