/*
 * Tags that classify a localized string by product area (Module) and by kind of interface element
 * (UIType); LString rejects UIType's NotSet value.
 */
namespace OfficeSuite.Localization
{
    public enum Module
    {
        NotSet = 0,
        Documents = 1,
        Sheets = 2,
        Pdf = 3,
        PDFExtra = 4,
        Slides = 5,
        Mail = 6,
        Common = 7,
        Synchronizer = 8,
    }

    public enum UIType
    {
        MenuName = 0,
        RibbonButtonTitle,
        TooltipTitle,
        TooltipDescription,
        DialogButtonText,
        DialogMessage,
        Other,
        DialogLabel,
        DialogTitle,
        RibbonAccessText,
        NotSet,
    }
}
