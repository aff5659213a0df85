/*
 * Tells whether used space has reached a percentage of the maximum; 45 of 50 gives 90, which meets
 * a boundary of 90.
 */
namespace SynchronizerApp.Upgrade;

internal class UsedSpaceHelper
{
    public static bool IsUsedSpaceBoundaryReached(double usedSpace, double maxSpace, uint usedSpacePercentageBoundary)
    {
        return (usedSpace / maxSpace) * 100 >= usedSpacePercentageBoundary;
    }
}
