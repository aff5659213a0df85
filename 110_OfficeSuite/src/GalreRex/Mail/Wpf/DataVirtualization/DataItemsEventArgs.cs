/*
 * Event data that carries a sequence of items of type T to handlers.
 */
using System;
using System.Collections.Generic;

namespace GalreRex.Mail.Wpf.DataVirtualization
{
    public class DataItemsEventArgs<T> : EventArgs
    {
        public IEnumerable<T> DataItems { get; set; }
    }
}
