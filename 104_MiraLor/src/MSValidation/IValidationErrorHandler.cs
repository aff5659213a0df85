/*
 * Sets an error message on one control, and resets the error state as a whole.
 */
using System.Windows;

namespace MiraLor.MSValidation
{
    public interface IValidationErrorHandler
    {
        void SetErrorState(FrameworkElement control, string errorMessage);
        void ResetErrorState();
    }
}
