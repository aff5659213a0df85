/*
 * Widget data context: it raises RequestShow to be shown and is told when it is shown or hidden.
 */
using System;

namespace SynchronizerApp.DialogServices
{
    public interface IWidgetAware
    {
        event Action RequestShow;

        void OnShown();

        void OnHidden();
    }
}
