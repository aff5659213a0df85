/*
 * Maps the number of days left to a win-back severity with fixed thresholds: fewer than 1 day is
 * High, fewer than 7 is Normal, and anything else is Low.
 */
using OfficeSuite.TagManager.WinBack;
using System.Collections.Generic;

namespace MiraLor.Banderols.UI.ExtendLicenseBanderol;

internal class SeverityIdentifier
{
    private readonly Dictionary<WinBackSeverity, int> severities = new()
    {
        { WinBackSeverity.High, 1 },
        { WinBackSeverity.Normal, 7 },
        { WinBackSeverity.Low, 14 },
    };

    public WinBackSeverity Identify(int daysLeft)
    {
        severities.TryGetValue(WinBackSeverity.High, out var highSeverityValue);
        severities.TryGetValue(WinBackSeverity.Normal, out var normalSeverityValue);

        // For example, 0 or a negative count gives High, 6 gives Normal, and 7 gives Low.
        var isHighSeverity = daysLeft < highSeverityValue;

        if(isHighSeverity)
        {
            return WinBackSeverity.High;
        }
        else if(!isHighSeverity && daysLeft < normalSeverityValue)
        {
            return WinBackSeverity.Normal;
        }

        return WinBackSeverity.Low;
    }
}
