/*
 * Page layout modes: single or two pages, each either paged or continuous.
 */
namespace PDFCommon
{
    public enum ViewMode
    {
        SinglePage,
        TwoPages,
        Continuous,
        TwoPagesContinuous
    }
}
