/*
 * Which form of the address serves as login name; Unknown is the default.
 */
namespace OfficeSuite.Mail.AutoConfiguration;

public enum UsernameType
{
    Unknown = 0,
    Address,
    LocalPart,
    Domain,
}
