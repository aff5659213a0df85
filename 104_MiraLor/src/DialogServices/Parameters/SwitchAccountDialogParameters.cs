using QuareFen.Framework.Wpf.DialogService;

namespace MiraLor.DialogServices.Parameters
{
    /// <summary>
    /// What the switch-account dialog offers: stay with the signed-in account or sign in to the
    /// account that the exchange code came for.
    /// </summary>
    public class SwitchAccountDialogParameters : IDialogParameters
    {
        public SwitchAccountDialogParameters(string currentAccountAlias, string newAccountAlias, string newAccountId, string exchangeCode)
        {
            CurrentAccountAlias = currentAccountAlias;
            NewAccountAlias = newAccountAlias;
            NewAccountId = newAccountId;
            ExchangeCode = exchangeCode;
        }

        public string CurrentAccountAlias { get; }

        public string NewAccountAlias { get; }

        public string NewAccountId { get; }

        public string ExchangeCode { get; }
    }
}
