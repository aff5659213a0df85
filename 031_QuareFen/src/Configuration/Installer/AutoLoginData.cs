/*
 * Immutable pair of an exchange code and an account id, both set only through the constructor.
 */
namespace QuareFen.Configuration.Installer
{
    public struct AutoLoginData
    {
        public AutoLoginData(string exchangeCode, string accountId)
        {
            this.ExchangeCode = exchangeCode;
            this.AccountId = accountId;
        }

        public string ExchangeCode { get; }

        public string AccountId { get; }
    }
}
