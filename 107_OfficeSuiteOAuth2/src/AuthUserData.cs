namespace OfficeSuite.OAuth2;

/// <summary>
/// The signed-in user as the provider names them.
/// </summary>
public class AuthUserData
{
    public string EmailAddress { get; set; }

    public string DisplayName { get; set; }
}
