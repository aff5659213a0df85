/*
 * Event data that carries a sequence of keys, kept exactly as it was passed in.
 */
using System;
using System.Collections.Generic;

namespace QuareFen.LocalStorage
{
    public class KeyChangedEventArgs : EventArgs
    {
        public KeyChangedEventArgs(IEnumerable<Key> keys)
        {
            Keys = keys;
        }

        public IEnumerable<Key> Keys { get; }
    }
}
