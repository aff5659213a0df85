namespace OfficeSuite.Organizer.Wpf.Behaviors
{
    using System.Windows;
    using System.Windows.Input;
    using Microsoft.Xaml.Behaviors;

    /// <summary>
    /// Keeps a touch scroll of the attached list or tree from moving its window when it meets the
    /// end of the content: the boundary feedback is marked handled. The views detach and attach it
    /// again when their layout changes.
    /// </summary>
    public class PreventFlickeringOnScrollBehavior : Behavior<FrameworkElement>
    {
        protected override void OnAttached()
        {
            AssociatedObject.ManipulationBoundaryFeedback += OnManipulationBoundaryFeedback;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.ManipulationBoundaryFeedback -= OnManipulationBoundaryFeedback;
        }

        private void OnManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            e.Handled = true;
        }
    }
}
