using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Microsoft.Xaml.Behaviors;

namespace OfficeSuite.Organizer.Wpf.Behaviors
{
    /// <summary>
    /// Behaviour that updates the TextBox binding on TextChangedEvent.
    /// It is useful when we want the binding to be updated when typing text instead of losing focus of the textbox to update its binding.
    /// </summary>
    public class TextBoxUpdateSourceOnTextChangedBehaviour : Behavior<TextBox>
    {
        /// <summary>
        /// Adds the handler only when the Text binding does not already use the PropertyChanged trigger.
        /// Otherwise the binding already updates its source while typing.
        /// </summary>
        protected override void OnAttached()
        {
            BindingExpression binding = AssociatedObject.GetBindingExpression(TextBox.TextProperty);

            if (binding != null && binding.ParentBinding?.UpdateSourceTrigger != UpdateSourceTrigger.PropertyChanged)
            {
                // The binding expression is captured once, at attach time.
                AssociatedObject.TextChanged += (o, a) => binding.UpdateSource();
            }
        }
    }
}
