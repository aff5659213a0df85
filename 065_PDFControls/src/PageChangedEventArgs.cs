/*
 * Holds the page before and after a change; it does not derive from EventArgs, and both values are
 * fixed at construction.
 */
namespace PDF.Controls
{
    public class PageChangedEventArgs
    {
        public Page OldPage { get; private set; }
        public Page NewPage { get; private set; }

        public PageChangedEventArgs(Page oldPage, Page newPage)
        {
            OldPage = oldPage;
            NewPage = newPage;
        }
    }
}
