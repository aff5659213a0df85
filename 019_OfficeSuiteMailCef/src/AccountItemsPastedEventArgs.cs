/*
 * Event arguments carrying a settable sequence of int and ulong pairs.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace OfficeSuite.Mail.Cef
{
    public class AccountItemsPastedEventArgs : EventArgs
    {
        public IEnumerable<KeyValuePair<int, ulong>> Items { get; set; }

    }
}
