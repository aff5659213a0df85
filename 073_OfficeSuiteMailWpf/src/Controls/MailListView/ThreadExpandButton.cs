using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace OfficeSuite.Mail.Wpf.Controls.MailListView
{
    public class ThreadExpandButton : ToggleButton
    {
        public ThreadExpandButton()
        {
            IsThreeState = false;
            // Press mode toggles on button-down, so the row never gets the press first.
            ClickMode = ClickMode.Press;
        }

        /// <summary>
        /// Swallowed so a double click on the toggle does not reach the row and open the message.
        /// </summary>
        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            e.Handled = true;
        }
        /// <summary>
        /// Toggles through the base handler and marks the press handled so the row does not receive it.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            e.Handled = true;
        }

    }
}
