/*
 * Event data for a web-cart change; the only thing it carries is the cart action.
 */
using System;

namespace PDFEditorApp.Utils
{
    public class WebCartModeChangedArgs : EventArgs
    {
        public WebCartModeChangedArgs(CartAction action)
        {
            Action = action;
        }

        public CartAction Action { get; }
    }
}
