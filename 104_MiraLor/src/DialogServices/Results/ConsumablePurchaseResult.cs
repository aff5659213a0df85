using QuareFen.Framework.Wpf.DialogService;

namespace MiraLor.DialogServices.Results
{
    /// <summary>
    /// Result returned when the consumable purchase wizard closes. Success is false when no pack
    /// was bought.
    /// </summary>
    public class ConsumablePurchaseResult : IDialogResult
    {
        public ConsumablePurchaseResult(bool success)
        {
            Success = success;
        }

        public bool Success { get; }
    }
}
