/*
 * Outcome of an account connection test: success flag and error text.
 */
namespace OfficeSuite.Organizer.App.Models;

internal class AccountConnectionTestResult
{
    public bool IsSuccessful { get; set; }
    
    public string Error { get; set; }
}
