/*
 * Holds an exchange code and account id fixed at construction and exposes them read-only through
 * IUserData; null values are stored as given.
 */
namespace MiraLor.OfficeSuiteUrl
{
    public class UserData : IUserData
    {
        public UserData(string exchangeCode, string accountId)
        {
            ExchangeCode = exchangeCode;
            AccountId = accountId;
        }

        public string ExchangeCode { get; }
        public string AccountId { get; }
    }
}
