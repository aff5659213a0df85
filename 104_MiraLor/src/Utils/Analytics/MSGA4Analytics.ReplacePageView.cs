namespace MiraLor.Utils.Analytics
{
    public static partial class MSGA4Analytics
    {
        /// <summary>
        /// Reports location as the page that now stands in place of the open page on top (another
        /// tab or pane of the same window): that page leaves the stack without a page_view of the
        /// one under it, and location is pushed as PushPageView does.
        /// </summary>
        public static void ReplacePageView(string location, string? title = null)
        {
            if (OpenPages.Value.Count > 0)
                OpenPages.Value.Pop();

            PushPageView(location, title);
        }
    }
}
