/*
 * Holds a constant of ten for the total allowed accounts count.
 */
namespace OfficeSuite.Organizer.Wpf;

public static class PresentationConstants
{
    public const int TotalAllowedAccountsCount = 10;
}
