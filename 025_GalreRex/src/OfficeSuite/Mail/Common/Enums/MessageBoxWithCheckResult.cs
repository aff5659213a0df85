/*
 * Outcome of a message box with a checkbox: OK checked or unchecked, cancel, or none.
 */
namespace OfficeSuite.Mail.Common.Enums
{
    public enum MessageBoxWithCheckResult
    {
        None = 0,

        OkNotChecked = 1,

        OkChecked = 2,

        Cancel = 3
    }
}
