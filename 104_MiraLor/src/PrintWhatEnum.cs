/*
 * Selects print scope as all pages, current page, selection or custom range, numbered 0 to 3.
 */
namespace MiraLor
{
    public enum PrintWhatEnum
    {
        AllPages = 0,
        CurrentPage = 1,
        Selection = 2,
        CustomRange = 3,
    }
}
