namespace PDF.Controls.Editing
{
    /// <summary>
    /// The editor of the page content that is selected in the document view (one element, or a
    /// selection of several): what the windows ask of it, its place in the page's drawing order.
    /// Each move answers whether the order changed.
    /// </summary>
    public abstract class PageElementEditor
    {
        public abstract bool CanBringForward { get; }

        public abstract bool CanSendBackward { get; }

        public abstract bool BringToFront();

        public abstract bool SendToBack();

        public abstract bool BringForward();

        public abstract bool SendBackward();
    }
}
