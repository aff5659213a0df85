#nullable enable

using System;
using Windows.Win32;
using Windows.Win32.Security.Authentication.Identity;

namespace QuareFen.Windows.Identity
{
    /// <summary>
    /// Resolves the account name of the process user, falling back on the <see cref="System.Environment.UserName"/> property in failing cases.
    /// </summary>
    public static class WindowsAccountName
    {
        private const int StackBufferLength = 256;

        /// <summary>
        /// Gets the display name of the user account.
        /// </summary>
        public static string Resolve()
        {
            // A 256-char stack buffer holds most display names. A longer name makes the call fail,
            // so the method falls back on Environment.UserName.
            Span<char> userName = stackalloc char[StackBufferLength];
            uint size = StackBufferLength;

            if (PInvoke.GetUserNameEx(EXTENDED_NAME_FORMAT.NameDisplay, userName, ref size))
            {
                // On success size is the character count without the terminator, so the slice
                // leaves out the trailing null. An empty display name also falls back.
                if (size > 0)
                    return userName[..(int)size].ToString();
            }

            return Environment.UserName;
        }
    }
}
