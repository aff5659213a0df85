using System.Windows.Controls;

namespace MiraLor.Controls
{
    /// <summary>
    /// The sign-in steps' field for the account's e-mail address.
    /// </summary>
    public class AccountIdControl : TextBox
    {
    }
}
