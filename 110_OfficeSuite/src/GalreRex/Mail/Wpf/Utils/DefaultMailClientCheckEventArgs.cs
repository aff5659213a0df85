/*
 * Event arguments with a single writable flag, SetAsDefaultMailClient, which starts false so a
 * handler must set it.
 */
using System;

namespace GalreRex.Mail.Wpf.Utils
{
    public class DefaultMailClientCheckEventArgs : EventArgs
    {
        public bool SetAsDefaultMailClient { get; set; }

        public DefaultMailClientCheckEventArgs()
        {
            SetAsDefaultMailClient = false;
        }
    }
}
