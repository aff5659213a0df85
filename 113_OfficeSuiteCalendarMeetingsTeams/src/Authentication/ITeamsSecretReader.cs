/*
 * Contract for reading the stored ADAL authentication context as a string.
 */
namespace OfficeSuite.Calendar.Meetings.Teams.Authentication
{
    internal interface ITeamsSecretReader
    {
        string GetAdalAuthContext();
    }
}
