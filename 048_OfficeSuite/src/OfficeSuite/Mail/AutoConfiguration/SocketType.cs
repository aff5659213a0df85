/*
 * Socket security modes; SSL is the zero value and therefore the default.
 */
namespace OfficeSuite.Mail.AutoConfiguration;

public enum SocketType
{
    SSL = 0,
    STARTTLS,
    Plain,
}
