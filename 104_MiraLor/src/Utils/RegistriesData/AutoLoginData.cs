/*
 * Read-only pair of an exchange code and an account id.
 */
namespace MiraLor.Utils.RegistriesData
{
    public struct AutoLoginData(string exchangeCode, string accountId)
    {
        public string ExchangeCode { get; } = exchangeCode;
        public string AccountId { get; } = accountId;
    }
}
