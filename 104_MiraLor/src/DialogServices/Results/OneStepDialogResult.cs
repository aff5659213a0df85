/*
 * Immutable dialog result that only reports whether the dialog ended with an error.
 */
using QuareFen.Framework.Wpf.DialogService;

namespace MiraLor.DialogServices.Results
{
    public class OneStepDialogResult : IDialogResult
    {
        public OneStepDialogResult(bool hasError)
        {
            HasError = hasError;
        }

        public bool HasError { get; }
    }
}
