/*
 * Adds keyboard handling to an open drop-down whose content is a Menu: Down moves focus to the
 * first menu item, and Return closes the drop-down.
 */
using OfficeSuite.Controls.Wpf.DropDownButton;
using System.Windows.Controls;
using System.Windows.Input;

namespace OfficeSuite.Mail.Wpf.Controls
{
    public class InvitationDropDownButton : DropDownButton
    {
        protected override void OnKeyDown(KeyEventArgs e)
        {
            bool handled = false;

            if (IsOpen && DropDownContent is Menu menu)
            {
                if (e.Key == Key.Down)
                {
                    // Down is marked handled even when the menu has no items.
                    if (menu?.Items?.Count > 0)
                    {
                        (menu.Items[0] as MenuItem).Focus();
                    }
                    handled = true;
                }
                else if (e.Key == Key.Return)
                {
                    handled = true;
                    IsOpen = false;
                }
            }

            // The flag is written before the base handler runs, so the base sees Down and Return
            // as handled; for any other key it is reset to false.
            e.Handled = handled;

            base.OnKeyDown(e);
        }
    }
}
