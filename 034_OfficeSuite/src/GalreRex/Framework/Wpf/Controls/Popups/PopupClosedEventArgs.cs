/*
 * Holds one settable flag saying whether a popup closed gracefully.
 */
using System.Runtime.CompilerServices;

namespace GalreRex.Framework.Wpf.Controls.Popups
{
    public class PopupClosedEventArgs
    {
        public bool IsGraceful { get; set; }
    }
}
