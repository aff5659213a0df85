/*
 * Carries user name, password, an explicit-credentials flag and an authentication result that
 * starts false.
 */
namespace OfficeSuite.Calendar.Wpf.Models;

public class CalendarPersonalData
{
    public string UserName { get; set; }

    public string Password { get; set; }

    public bool RequiresExplicitCredentials { get; set; }

    public bool CalendarAuthenticationSuccessful { get; set; } = false;
}
