/*
 * Read-only POP3 setting with one flag that turns protocol logging on or off.
 */
namespace OfficeSuite.Mail.Core.Configuration;

public interface IPop3Settings
{
    bool EnablePop3ProtocolLog { get; }
}
