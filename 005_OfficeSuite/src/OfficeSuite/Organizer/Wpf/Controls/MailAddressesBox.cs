using System.Windows.Controls;

namespace OfficeSuite.Organizer.Wpf.Controls
{
    /// <summary>
    /// The box where the recipients of a message are typed (To, Cc, Bcc), in its plainest form: a text box.
    /// </summary>
    public class MailAddressesBox : TextBox
    {
    }
}
