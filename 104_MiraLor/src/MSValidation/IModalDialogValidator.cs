/*
 * Dialog-level validator that also registers and unregisters controls, each paired with an event
 * handler that triggers validation.
 */
using System;
using System.Windows;

namespace MiraLor.MSValidation
{
    public interface IModalDialogValidator : IValidator
    {
        void RegisterForValidation(FrameworkElement control, EventHandler onValidationTrigger);
        void UnregisterFromValidation(FrameworkElement control, EventHandler onValidationTrigger);
    }
}
