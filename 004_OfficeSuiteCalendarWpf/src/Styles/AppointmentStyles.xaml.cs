/*
 * Rearranges an appointment's inner grid each time it is resized, placing the icons and text to
 * suit the available height.
 */
namespace OfficeSuite.Calendar.Wpf.Styles
{
    using System.Windows;
    using System.Windows.Controls;
    using Telerik.Windows.Controls;

    /// <summary>
    /// Interaction logic for AppointmentStyles.xaml.
    /// </summary>
    public partial class AppointmentStyles
    {
        private void FrameworkElement_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (sender is Grid appointementPanel)
            {
                AppointmentItem parentAppointment = appointementPanel.FindParent<AppointmentItem>();

                // Only items whose end indicator is collapsed are laid out again; other items keep
                // their layout.
                if (parentAppointment != null && parentAppointment.EndIndicatorVisibility == Visibility.Collapsed)
                {
                    SetLayoutGrid(appointementPanel);
                }
            }
        }

        private void SetLayoutGrid(Grid parent)
        {
            DockPanel appointmentTextDockPanel = parent.FindChild<DockPanel>("appointmentTextDockPanel");
            ContentPresenter appointmentIconsContentPresenter = parent.FindChild<ContentPresenter>("appointmentIconsContentPresenter");

            // Both named children must be found; if either is missing, the layout is left
            // unchanged.
            if (appointmentTextDockPanel != null && appointmentIconsContentPresenter != null)
            {
                // At a height of 44 or more, the icons drop to row 1 and the text spans both
                // columns. Below that, for example at 30, the icons sit in row 0 beside a
                // one-column text.
                if (parent.ActualHeight >= 44)
                {
                    Grid.SetRow(appointmentIconsContentPresenter, 1);
                    Grid.SetColumnSpan(appointmentTextDockPanel, 2);
                }
                else
                {
                    Grid.SetRow(appointmentIconsContentPresenter, 0);
                    Grid.SetColumnSpan(appointmentTextDockPanel, 1);
                }
            }
        }
    }
}
