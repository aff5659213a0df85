/*
 * Raises Click on every left-button release and marks the preview press handled, so the button's
 * own press handling never runs.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace OfficeSuite.Mail.Wpf.Controls
{
    public class MailItemListButton : Button
    {
        public MailItemListButton()
        {
            this.PreviewMouseLeftButtonDown += MailItemListButton_PreviewMouseLeftButtonDown;
            this.PreviewMouseLeftButtonUp += MailItemListButton_PreviewMouseLeftButtonUp;
        }

        private void MailItemListButton_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Fires on release without any check that the press started on this button.
            OnClick();
        }

        private void MailItemListButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }
    }
}
