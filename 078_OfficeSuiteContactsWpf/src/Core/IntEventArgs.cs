/*
 * Wraps one integer, set only by the constructor, as event data.
 */
using System;

namespace OfficeSuite.Contacts.Wpf.Core
{
    public class IntEventArgs : EventArgs
    {
        public IntEventArgs(int value)
        {
            Value = value;
        }

        public int Value { get; }
    }
}
