/*
 * Returns a single immutable success flag from a dialog to its caller.
 */
using QuareFen.Framework.Wpf.DialogService;

namespace MiraLor.DialogServices.Results
{
    public class AITokensPurchaseResult : IDialogResult
    {
        public AITokensPurchaseResult(bool success)
        {
            Success = success;
        }

        public bool Success { get; }
    }
}
