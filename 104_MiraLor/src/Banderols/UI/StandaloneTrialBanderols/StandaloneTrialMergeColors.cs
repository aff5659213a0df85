/*
 * Supplies the pack URIs of the three theme dictionaries, one per severity, that the
 * SeverityMergeColors base merges into or removes from a standalone trial banderol.
 */
using MiraLor.Banderols.Severity;

namespace MiraLor.Banderols.UI.StandaloneTrialBanderols;

internal class StandaloneTrialMergeColors : SeverityMergeColors
{
    protected override string GetHighSeverityColorsResourcePath()
    {
        return "pack://application:,,,/QuareFen.Themes;component/Default/StandaloneTrialBanderolHighSeverityColors.xaml";
    }

    protected override string GetLowSeverityColorsResourcePath()
    {
        return "pack://application:,,,/QuareFen.Themes;component/Default/StandaloneTrialBanderolLowSeverityColors.xaml";
    }

    protected override string GetNormalSeverityColorsResourcePath()
    {
        return "pack://application:,,,/QuareFen.Themes;component/Default/StandaloneTrialBanderolNormalSeverityColors.xaml";
    }
}
