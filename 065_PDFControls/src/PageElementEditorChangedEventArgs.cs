using PDF.Controls.Editing;
using System;

namespace PDF.Controls
{
    /// <summary>
    /// Either editor may be null.
    /// </summary>
    public class PageElementEditorChangedEventArgs : EventArgs
    {
        public PageElementEditorChangedEventArgs(PageElementEditor prev, PageElementEditor current)
        {
            this.PreviousEditor = prev;
            this.NewEditor = current;
        }

        public PageElementEditor PreviousEditor { get; private set; }
        public PageElementEditor NewEditor { get; private set; }
    }

}
