using System;
using PDF;

namespace PDF.Controls.Events
{
    /// <summary>
    /// class for Action events.  Used when a text link is clicked, when a hotspot is clicked.
    /// </summary>
    public class ActionEventArgs : EventArgs
    {
        /// <summary>
        /// constructor for the event params
        /// </summary>
        /// <param name="action">The action that was clicked</param>
        public ActionEventArgs(Action action)
        {
            // Stored as given. Null is not rejected.
            mAction = action;
        }

        /// <summary>
        /// The action that was clicked
        /// </summary>
        public Action Action
        {
            get
            {
                return mAction;
            }
        }
        /// <summary>
        /// Set only by the constructor, so the value is fixed for the event's lifetime.
        /// </summary>
        Action mAction;
    }
    /// <summary>
    /// Delegate signature for the action event
    /// </summary>
    /// <param name="sender">The PDFViewerControl</param>
    /// <param name="args">Params that hold the action specific data</param>
    public delegate void PdfActionEventHandler(object sender, ActionEventArgs args);    
}
