/*
 * Toggle button that toggles when the mouse is pressed rather than released. It leaves the
 * left-button-down event unhandled after its own processing.
 */
using System.Windows.Input;

namespace OfficeSuite.Mail.Wpf.Controls.MailListView
{
    public class ExpandGroupButton : System.Windows.Controls.Primitives.ToggleButton
    {
        public ExpandGroupButton()
        {
            ClickMode = System.Windows.Controls.ClickMode.Press;
        }

        protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // Clearing Handled after the base call lets the press keep routing to ancestors'
            // ordinary handlers.
            e.Handled = false; //very important to be false!
        }
    }
}
