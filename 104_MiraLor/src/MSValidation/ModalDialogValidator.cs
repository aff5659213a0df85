using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace MiraLor.MSValidation
{
    /// <summary>
    /// Validates a dialog's contents: Validate raises each registered control's validation trigger, then pushes
    /// every two-way binding in the dialog (when one is given) to its source, so the bindings' validation rules
    /// run; the contents are valid when no registered control and no element of the dialog has a validation error.
    /// </summary>
    public class ModalDialogValidator : IModalDialogValidator
    {
        private readonly DependencyObject dialog;
        private readonly List<KeyValuePair<FrameworkElement, EventHandler>> registrations = new List<KeyValuePair<FrameworkElement, EventHandler>>();

        public ModalDialogValidator(DependencyObject dialog)
        {
            this.dialog = dialog;
        }

        public void RegisterForValidation(FrameworkElement control, EventHandler onValidationTrigger)
        {
            registrations.Add(new KeyValuePair<FrameworkElement, EventHandler>(control, onValidationTrigger));
        }

        public void UnregisterFromValidation(FrameworkElement control, EventHandler onValidationTrigger)
        {
            registrations.Remove(new KeyValuePair<FrameworkElement, EventHandler>(control, onValidationTrigger));
        }

        public bool Validate()
        {
            foreach (KeyValuePair<FrameworkElement, EventHandler> registration in registrations.ToList())
            {
                registration.Value?.Invoke(registration.Key, EventArgs.Empty);
            }

            bool isValid = registrations.All(registration => !Validation.GetHasError(registration.Key));
            return dialog == null ? isValid : ValidateTree(dialog) && isValid;
        }

        private static bool ValidateTree(DependencyObject element)
        {
            var enumerator = element.GetLocalValueEnumerator();
            while (enumerator.MoveNext())
            {
                BindingExpression binding = BindingOperations.GetBindingExpression(element, enumerator.Current.Property);
                if (binding != null && binding.ParentBinding.Mode != BindingMode.OneWay && binding.ParentBinding.Mode != BindingMode.OneTime)
                {
                    binding.UpdateSource();
                }
            }

            bool isValid = !Validation.GetHasError(element);
            foreach (DependencyObject child in LogicalTreeHelper.GetChildren(element).OfType<DependencyObject>())
            {
                isValid = ValidateTree(child) && isValid;
            }

            return isValid;
        }
    }
}
