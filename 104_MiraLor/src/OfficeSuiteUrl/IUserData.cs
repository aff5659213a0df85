/*
 * Read-only contract exposing an exchange code and an account id as strings.
 */
namespace MiraLor.OfficeSuiteUrl;

public interface IUserData
{
    string ExchangeCode { get; }

    string AccountId { get; }
}
