/*
 * Password mechanisms a discovered configuration can declare; Unknown is the default.
 */
namespace OfficeSuite.Mail.AutoConfiguration;

public enum PasswordType
{
    Unknown = 0,
    ClearText,
    CRAMMD5,
    OAuth2,
    Other,
}
